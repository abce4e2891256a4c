/*
 * Convenience overloads for data source enumerators. The synchronous Move and MoveAndFetch forms
 * fill in defaults, with no approximate move and a fetch count of zero for a pure move. They drop
 * the out values the caller does not ask for and forward to the full MoveAndFetch of
 * ISyncDataSourceEnumerator. The Sync methods run an asynchronous Begin/End pair on
 * IAsyncDataSourceEnumerator: each passes the Begin result through EnsureSyncness, hands it to the
 * matching End call, and then unpacks the result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  internal static partial class EnumeratorExtensions
  {
    internal static bool Move( this ISyncDataSourceEnumerator enumerator, long expectedMoveCount )
    {
      return enumerator.Move( false, expectedMoveCount );
    }

    /// <summary>
    /// This is a pure move: the fetch count is zero, and the actual move count, end offset and
    /// total count are dropped, so only the success flag comes back.
    /// </summary>
    internal static bool Move( this ISyncDataSourceEnumerator enumerator, bool approximateMove, long expectedMoveCount )
    {
      long? actualMoveCount;
      ICollection<DataPath> fetchedItems;
      RelativeOffset endPositionOffset;
      EstimateInt64 totalCount;

      // number of items to fetch is set to zero
      return enumerator.MoveAndFetch( approximateMove, expectedMoveCount, 0, out actualMoveCount, out fetchedItems, out endPositionOffset, out totalCount );
    }

    internal static bool MoveAndFetch( this ISyncDataSourceEnumerator enumerator, long expectedMoveCount, int expectedFetchCount, out long? actualMoveCount, out ICollection<DataPath> fetchedItems, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
    {
      return enumerator.MoveAndFetch( false, expectedMoveCount, expectedFetchCount, out actualMoveCount, out fetchedItems, out endPositionOffset, out totalCount );
    }

    /// <summary>
    /// Moves the enumerator and fetches items of data from the source
    /// that represents the specified context.
    /// </summary>
    /// <param name="expectedMoveCount">A number of items by which 
    /// to move the enumerator.</param>
    /// <param name="expectedFetchCount">The number of items to fetch from the 
    /// source.</param>
    /// <param name="fetchedItems">
    /// A collection of items containing the items that were fetched from 
    /// the source after the move.</param>
    public static bool MoveAndFetch( this ISyncDataSourceEnumerator enumerator, long expectedMoveCount, int expectedFetchCount, out ICollection<DataPath> fetchedItems )
    {
      // Forwards with an exact move, meaning approximateMove is false.
      return enumerator.MoveAndFetch( false, expectedMoveCount, expectedFetchCount, out fetchedItems );
    }

    /// <summary>
    /// Same as the seven-argument form, but it keeps only the fetched items and discards the other
    /// out values.
    /// </summary>
    public static bool MoveAndFetch( this ISyncDataSourceEnumerator enumerator, bool approximateMove, long expectedMoveCount, int expectedFetchCount, out ICollection<DataPath> fetchedItems )
    {
      long? actualMoveCount;
      RelativeOffset endPositionOffset;
      EstimateInt64 totalCount;

      return enumerator.MoveAndFetch( approximateMove, expectedMoveCount, expectedFetchCount, out actualMoveCount, out fetchedItems, out endPositionOffset, out totalCount );
    }
    internal static IMoveAndFetchAsyncResult BeginMoveAndFetch( this IAsyncDataSourceEnumerator enumerator, long expectedMoveCount, int expectedFetchCount, AsyncCallback asyncCallback, object asyncState )
    {
      // Defaults approximateMove to false and leaves the callback and state to the caller.
      return enumerator.BeginMoveAndFetch( false, expectedMoveCount, expectedFetchCount, asyncCallback, asyncState );
    }

    internal static bool SyncMoveAndFetch( this IAsyncDataSourceEnumerator enumerator, bool approximateMove, long expectedMoveCount, int expectedFetchCount, out long? actualMoveCount, out System.Collections.Generic.ICollection<DataPath> fetchedItems, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
    {
      // No callback or state is supplied, because the outcome is read right here through
      // EnsureSyncness and EndMoveAndFetch.
      IMoveAndFetchAsyncResult result = enumerator.BeginMoveAndFetch( approximateMove, expectedMoveCount, expectedFetchCount, null, null ).EnsureSyncness();

      MoveAndFetchResult<DataPath> operationResult = enumerator.EndMoveAndFetch( result );

      // Each part of the result object is copied into the out parameters, and the returned bool is
      // the operation's own Result flag.
      fetchedItems = operationResult.FetchedItems;
      actualMoveCount = operationResult.ActualMoveCount;
      endPositionOffset = operationResult.EndPositionOffset;
      totalCount = operationResult.TotalCount;

      return operationResult.Result;
    }

    internal static GroupFetchResult SyncFetchGroup( this IAsyncDataSourceEnumerator enumerator, DataPath groupPath, GroupTarget groupTarget, int expectedFetchCount )
    {
      // Uses the same Begin, EnsureSyncness and End pattern as above, this time for fetching the
      // items of one group.
      IAsyncResult result = enumerator.BeginFetchGroup( groupPath, groupTarget, expectedFetchCount, null, null ).EnsureSyncness();

      return enumerator.EndFetchGroup( result );
    }

    internal static void SyncReset( this IAsyncDataSourceEnumerator enumerator )
    {
      // Reset has no result value, so EndReset is called only to finish the operation.
      var ar = ( enumerator.BeginReset( null, null ) ).EnsureSyncness();

      enumerator.EndReset( ar );
    }
  }
}
