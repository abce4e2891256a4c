using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  internal static partial class EnumeratorExtensions
  {
    /// <summary>
    /// Jumps before the first item and moves one forward, landing on the first item; a fetch count
    /// of zero means nothing is fetched.
    /// </summary>
    public static bool MoveToHome<T>( this ISyncEnumerator<T> enumerator )
    {
      var parameters = new JumpMoveAndFetchParameters( SourcePosition.BeforeFirst, 1, 0 );

      SourcePosition newBasePosition;
      ICollection<T> fetchedObjects;
      long? moveCount;
      RelativeOffset endPositionOffset;
      EstimateInt64 totalCount;
      return enumerator.JumpMoveAndFetch( parameters, out moveCount, out fetchedObjects, out newBasePosition, out endPositionOffset, out totalCount );
    }

    /// <summary>
    /// Mirror of MoveToHome: from after the last item, one step back lands on the last item.
    /// </summary>
    public static bool MoveToEnd<T>( this ISyncEnumerator<T> enumerator )
    {
      var parameters = new JumpMoveAndFetchParameters( SourcePosition.AfterLast, -1, 0 );

      SourcePosition newBasePosition;
      ICollection<T> fetchedObjects;
      long? moveCount;
      RelativeOffset endPositionOffset;
      EstimateInt64 totalCount;
      return enumerator.JumpMoveAndFetch( parameters, out moveCount, out fetchedObjects, out newBasePosition, out endPositionOffset, out totalCount );
    }

    /// <summary>
    /// Moves and fetches items of data from the source that represents the 
    /// context of the current enumerator. The items are obtain by setting the 
    /// specified JumpMoveAndFetchParameters.
    /// </summary>
    /// <param name="startPosition">The source position from which 
    /// to start the enumeration.</param>
    /// <param name="expectedMoveCount">The expected number of items by which to move the current enumerator.
    /// The actual number is not ensured and may differ since, if the source does not contain
    /// enough items (for example), the final item may not respect the 
    /// expected move count.</param>
    /// <param name="expectedFetchCount">The number of items to fetch from the 
    /// source.  Set this parameter to zero to disable the fetching operation.</param>
    /// <param name="fetchedItems">Contains the items that were fetched from the 
    /// source.</param>
    public static bool JumpMoveAndFetch<T>( this ISyncEnumerator<T> enumerator, SourcePosition startPosition, long expectedMoveCount, int expectedFetchCount, out ICollection<T> fetchedItems )
    {
      // Checked here because the parameters struct accepts a null position without complaint.
      if( startPosition == null )
        throw new ArgumentNullException( "startPosition" );

      var parameters = new JumpMoveAndFetchParameters( startPosition, expectedMoveCount, expectedFetchCount );

      SourcePosition newBasePosition;
      RelativeOffset endPositionOffset;
      EstimateInt64 totalCount;
      long? actualMoveCount;

      return enumerator.JumpMoveAndFetch( parameters, out actualMoveCount, out fetchedItems, out newBasePosition, out endPositionOffset, out totalCount );
    }

    /// <summary>
    /// Moves and fetches items of data from the source that represents the 
    /// context of the current enumerator. The items are obtain by setting the 
    /// specified JumpMoveAndFetchParameters.
    /// </summary>
    /// <param name="startItem">The item from which to start the enumeration.</param>
    /// <param name="expectedMoveCount">The expected number of items by which to move the current enumerator.
    /// The actual number is not ensured and may differ since, if the source does not contain
    /// enough items (for example), the final item may not respect the 
    /// expected move count.</param>
    /// <param name="expectedFetchCount">The number of items to fetch from the 
    /// source.  Set this parameter to zero to disable the fetching operation.</param>
    /// <param name="fetchedItems">Contains the items that were fetched from the 
    /// source.</param>
    public static bool JumpMoveAndFetch<T>( this ISyncEnumerator<T> enumerator, T startItem, long expectedMoveCount, int expectedFetchCount, out ICollection<T> fetchedItems )
    {
      // The item is wrapped in an ItemPosition, whose constructor rejects a null item.
      return enumerator.JumpMoveAndFetch<T>( new ItemPosition( startItem ), expectedMoveCount, expectedFetchCount, out fetchedItems );
    }

    /// <summary>
    /// Fetch all the items from the source.
    /// </summary>
    public static ICollection<T> FetchAll<T>( this ISyncEnumerator<T> enumerator, bool reverseOrder )
    {
      // Fetches everything in one request by asking for the largest possible count in the chosen
      // direction.
      ICollection<T> fetchedObjects;

      SourcePosition sourcePosition;
      long expectedMoveCount;
      int expectedFetchCount;

      if( reverseOrder )
      {
        sourcePosition = SourcePosition.AfterLast;
        expectedMoveCount = -1;
        // Negative fetch counts go backward; int.MinValue is the largest backward request, just as
        // int.MaxValue is forward.
        expectedFetchCount = int.MinValue;
      }
      else
      {
        sourcePosition = SourcePosition.BeforeFirst;
        expectedMoveCount = 1;
        expectedFetchCount = int.MaxValue;
      }

      JumpMoveAndFetch<T>( enumerator, sourcePosition, expectedMoveCount, expectedFetchCount, out fetchedObjects );

      // The caller always gets a collection, empty when the enumerator returned none.
      if( fetchedObjects == null )
        fetchedObjects = new List<T>( 0 );

      return fetchedObjects;
    }

    internal static CountResult SyncCount<T>( this IAsyncEnumerator<T> enumerator, CountParameters parameters )
    {
      // The cast selects the non-generic Begin/End pair, and EnsureSyncness makes the call
      // blocking.
      var ar = ( (IAsyncEnumerator)enumerator ).BeginCount( parameters, null, null ).EnsureSyncness();

      return ( (IAsyncEnumerator)enumerator ).EndCount( ar );
    }

    internal static GroupCountResult SyncGroupCount<T>( this IAsyncEnumerator<T> enumerator, CountParameters parameters )
    {
      var ar = ( (IAsyncEnumerator)enumerator ).BeginGroupCount( parameters, null, null ).EnsureSyncness();

      return ( (IAsyncEnumerator)enumerator ).EndGroupCount( ar );
    }

    internal static StatResults SyncGetStatValues<T>( this IAsyncEnumerator<T> enumerator, StatParameters parameters )
    {
      IAsyncResult result = ( (IAsyncEnumerator)enumerator ).BeginGetStatValues( parameters, null, null ).EnsureSyncness();
      return ( (IAsyncEnumerator)enumerator ).EndGetStatValues( result );
    }

    internal static bool SyncJumpMoveAndFetch<T>( this IAsyncEnumerator<T> enumerator, JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out ICollection<T> fetchedItems, out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
    {
      JumpMoveAndFetchAsyncResult result = ( (IAsyncEnumerator)enumerator ).BeginJumpMoveAndFetch( parameters, null, null ).EnsureSyncness();

      JumpMoveAndFetchResult<T> operationResult = enumerator.EndJumpMoveAndFetch( result );

      // transfer the values into the out parameters
      fetchedItems = operationResult.FetchedItems;
      actualMoveCount = operationResult.ActualMoveCount;
      endPosition = operationResult.EndPositionObject;
      endPositionOffset = operationResult.EndPositionOffset;
      totalCount = operationResult.TotalCount;

      return operationResult.Result;
    }

    internal static bool SyncJumpMoveAndFetch( this IAsyncEnumerator enumerator, JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out System.Collections.ICollection fetchedObjects, out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
    {
      JumpMoveAndFetchAsyncResult result = enumerator.BeginJumpMoveAndFetch( parameters, null, null ).EnsureSyncness();

      JumpMoveAndFetchResult operationResult = enumerator.EndJumpMoveAndFetch( result );

      // transfer the values into the out parameters
      fetchedObjects = operationResult.FetchedObjects;
      actualMoveCount = operationResult.ActualMoveCount;
      endPosition = operationResult.EndPositionObject;
      endPositionOffset = operationResult.EndPositionOffset;
      totalCount = operationResult.TotalCount;

      return operationResult.Result;
    }

    /// <summary>
    /// The unit is derived from the sign-carrying count, so it follows the direction of the fetch.
    /// </summary>
    public static int GetFetchUnit( this JumpMoveAndFetchParameters parameters )
    {
      return DataUtils.GetUnit( parameters.ExpectedFetchCount );
    }

    public static int GetMoveUnit( this JumpMoveAndFetchParameters parameters )
    {
      return DataUtils.GetUnit( parameters.ExpectedMoveCount );
    }


  }
}
