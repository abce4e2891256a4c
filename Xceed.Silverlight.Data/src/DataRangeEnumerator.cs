/*
 * Returns one item per call by walking an ordered list of data ranges. For each range it builds a
 * fresh enumerator through the supplied factory, configured from the range's context with its
 * sorts and filters and with group counts left unhandled. It then fetches one DataPath at a time
 * from a stored position. An item outside the range, filtered out, or already reported by an
 * earlier range is dropped, and when a range is finished its enumerator is disposed. Calls are
 * chained until an item is found or the list runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  internal class DataRangeEnumerator : DataRangeEnumeratorBase
  {
    private static readonly Guid GetNextCallId = DataUtils.CreateCallId();

    private LinkedList<DataRange> m_ranges;
    private LinkedListNode<DataRange> m_currentRange;
    private IAsyncEnumerator<DataPath> m_currentEnumerator;
    private SourcePosition m_currentPosition;
    private bool m_isAfterLast;
    private bool m_disposed;
    private Func<GroupHandler, SortingHandler, FilteringHandler, IAsyncEnumerator<DataPath>> m_enumeratorCreator;

    internal DataRangeEnumerator( IEnumerable<DataRange> ranges, Func<GroupHandler, SortingHandler, FilteringHandler, IAsyncEnumerator<DataPath>> enumeratorCreator )
    {
      if( enumeratorCreator == null )
        throw new ArgumentNullException( "enumeratorCreator" );

      // A null sequence gives an empty list, so HasMore is false from the start.
      m_ranges = ranges != null ? new LinkedList<DataRange>( ranges ) : new LinkedList<DataRange>();
      m_enumeratorCreator = enumeratorCreator;
    }

    protected override bool HasMore
    {
      get
      {
        return !m_disposed && !m_isAfterLast && m_ranges != null && m_ranges.Count > 0;
      }
    }

    public override void Reset()
    {
      this.CheckState();

      // Clearing these makes the next call restart at the first range with a new enumerator.
      m_isAfterLast = false;
      m_currentRange = null;
      m_currentPosition = null;

      if( m_currentEnumerator != null )
      {
        m_currentEnumerator.Dispose();
        m_currentEnumerator = null;
      }
    }

    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );

      m_currentRange = null;
      if( m_currentEnumerator != null )
      {
        m_currentEnumerator.Dispose();
        m_currentEnumerator = null;
      }

      if( m_ranges != null )
      {
        m_ranges.Clear();
      }

      m_ranges = null;
      m_currentPosition = null;
      m_disposed = true;
    }

    protected override IAsyncResult BeginGetNextCore( AsyncCallback callback, object state )
    {
      var asyncResult = new AsyncResult( GetNextCallId, callback, state );

      // With nothing left, the call completes synchronously with an empty GetNextResult.
      if( !this.HasMore )
      {
        asyncResult.StartSync( new GetNextResult() );
        return asyncResult;
      }

      if( m_currentRange == null )
      {
        m_currentRange = m_ranges.First;
      }

      var dataRange = m_currentRange.Value;
      // A continuing fetch skips one past the stored position, which is the item fetched last.
      long skipCount = 1L;
      if( m_currentEnumerator == null )
      {
        var context = dataRange.Context;

        var groupHandler = new GroupHandler();
        groupHandler.GroupCountPolicy = GroupCountPolicy.DoNotHandleCounts;

        var sortingHandler = new SortingHandler();
        foreach( var sortDescription in context.SortDescriptions )
        {
          sortingHandler.SortDescriptions.Add( sortDescription );
        }

        var filteringHandler = new FilteringHandler();
        filteringHandler.Filter = context.Filter;
        filteringHandler.FilterExpression = context.FilterExpression;

        m_currentEnumerator = m_enumeratorCreator( groupHandler, sortingHandler, filteringHandler );

        m_currentPosition = dataRange.StartPosition;
        // An in-bound start position is itself the first item to return, so nothing is skipped; an
        // out-of-bound one keeps the skip of 1.
        if( !m_currentPosition.IsOutOfBound )
        {
          skipCount = 0;
        }
      }

      var parameters = new JumpMoveAndFetchParameters( m_currentPosition, skipCount, 1 );
      asyncResult.Start( this.BeginGetNextItem( parameters ), this.EndGetNextItem );

      return asyncResult;
    }

    protected override GetNextResult EndGetNextCore( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( GetNextCallId );
      return asyncResult.GetCallResult<GetNextResult>();
    }

    private Func<AsyncCallback, object, IAsyncResult> BeginGetNextItem( JumpMoveAndFetchParameters parameters )
    {
      return ( cb, st ) =>
      {
        return m_currentEnumerator.BeginJumpMoveAndFetch( parameters, cb, st );
      };
    }

    private DependentCallResult EndGetNextItem( AsyncResult parentAsyncResult, IAsyncResult asyncResult )
    {
      // If disposal happened while the fetch ran, the enumerator is already null, so an empty
      // result is returned.
      if( !this.HasMore )
        return new DependentCallResult( new GetNextResult() );

      var result = m_currentEnumerator.EndJumpMoveAndFetch( (JumpMoveAndFetchAsyncResult)asyncResult );
      DataPath first = GetFirst( result.FetchedItems );

      bool scanToNextRange = false;

      // Stored before the checks so the next fetch continues past this item even if it is
      // discarded.
      m_currentPosition = result.EndPositionObject;

      var dataRange = m_currentRange.Value;
      if( first != null )
      {
        bool rangeStart = dataRange.StartPosition == result.SourcePosition;
        bool notOutSide = !dataRange.IsOutside( first );
        // Stays on this range if the item is inside it, or if the fetch started exactly at the
        // range start; otherwise the range is finished.
        scanToNextRange = notOutSide ? true : rangeStart;

        if( !notOutSide || dataRange.IsFilteredOut( first ) || !IsNewDataPath( first, dataRange.IsSelectionRangeInclusive, m_currentRange.Previous ) )
        {
          first = null;
        }

        bool isSelectionRange = dataRange.StartPosition == dataRange.EndPosition;
        if( isSelectionRange )
        {
          m_currentPosition = SourcePosition.AfterLast;
        }
      }

      if( !scanToNextRange )
      {
        m_currentEnumerator.Dispose();
        m_currentEnumerator = null;
        m_currentRange = m_currentRange.Next;
      }

      if( first != null || m_currentRange == null )
      {
        m_isAfterLast = m_currentRange == null;
        return new DependentCallResult( new GetNextResult( scanToNextRange, first, dataRange.IsSelectionRangeInclusive ) );
      }

      // Discarded items never surface: another BeginGetNextCore is chained and its result becomes
      // this call's result.
      return new DependentCallResult( null, this.BeginGetNextCore, ( par, iar ) =>
        {
          return new DependentCallResult( this.EndGetNextCore( iar ) );
        } );
    }

    /// <summary>
    /// Walks back through earlier ranges, and the nearest one containing the path decides. The path
    /// counts as new only if that range's inclusiveness differs: a path from an inclusive range
    /// already inside an earlier inclusive range is not new. A null path is never new, and one
    /// contained in no earlier range always is.
    /// </summary>
    private static bool IsNewDataPath( DataPath dataPath, bool isDataPathRangeInclusive, LinkedListNode<DataRange> range )
    {
      if( dataPath == null )
        return false;

      while( range != null )
      {
        if( range.Value.Contains( dataPath ) )
        {
          return isDataPathRangeInclusive != range.Value.IsSelectionRangeInclusive;
        }

        range = range.Previous;
      }

      return true;
    }

    private static T GetFirst<T>( IEnumerable<T> enumerable )
    {
      if( enumerable == null )
        return default( T );

      return enumerable.FirstOrDefault();
    }
  }
}
