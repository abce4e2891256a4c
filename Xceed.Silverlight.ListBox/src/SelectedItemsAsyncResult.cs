/*
 * Collects the data items covered by a set of selection ranges, as an IAsyncResult that may finish
 * synchronously or through callbacks. The constructor turns the selection ranges lazily into
 * DataRanges and obtains an enumerator over them from the data source. Launch starts WorkerMethod,
 * which keeps pulling items while BeginGetNext completes synchronously. Otherwise it returns, and
 * the enumerator's callback re-enters WorkerMethod to continue. When no further item exists,
 * IsCompleted is set, which signals the wait handle if one was requested, and the caller's
 * callback runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Xceed.Silverlight.Data;

namespace Xceed.Silverlight.ListBox
{
  internal class SelectedItemsAsyncResult : IAsyncResult
  {
    private IDataRangeEnumerator m_enumerator;

    private ManualResetEvent m_waitHandle;
    private bool m_isCompleted;

    internal SelectedItemsAsyncResult( IEnumerable<SelectionRange> selectionRanges, AsyncCallback asyncCallback, object asyncState, DataSourceWrapper dataSource )
    {
        if( selectionRanges == null )
            throw new ArgumentNullException( "selectionRanges" );

        if( dataSource == null )
            throw new ArgumentNullException( "dataSource" );

        AsyncState = asyncState;
        AsyncCallback = asyncCallback;
        SelectedItems = new List<object>();
        IsCompleted = false;
        // Starts true and is cleared the first time WorkerMethod has to wait for an asynchronous
        // fetch.
        CompletedSynchronously = true;

        // GetDataRangeEnumerator is an iterator, so each range is converted only when the
        // enumerator consumes it.
        m_enumerator = dataSource.GetDataRangeEnumerator( GetDataRangeEnumerator( selectionRanges ) );
        m_enumerator.Reset();
    }

    internal List<object> SelectedItems { get; private set; }

    internal AsyncCallback AsyncCallback { get; private set; }

    internal void Launch()
    {
      WorkerMethod( null );
    }

    private void WorkerMethod( IAsyncResult asyncResult )
    {
      bool work = false;

      if( asyncResult != null )
      {
        // A synchronous completion is already consumed by the loop that issued it, so the callback
        // path ignores it to avoid ending the same call twice.
        if( asyncResult.CompletedSynchronously )
          return;

        if( !asyncResult.IsCompleted )
          throw new ListBoxInternalException();

        // work makes the first pass end this already completed call instead of starting a new
        // BeginGetNext.
        work = true;
      }

      bool loop = true;
      bool hasNext = true;

      do
      {
        if( !work )
          asyncResult = m_enumerator.BeginGetNext( WorkerMethod, null );

        if( work || asyncResult.CompletedSynchronously )
        {
          var getNextResult = m_enumerator.EndGetNext( asyncResult );
          hasNext = getNextResult.Success;

          if( hasNext )
          {
            // The kept object is the Data of the result item's LastChild.
            SelectedItems.Add( (getNextResult.Item.LastChild).Data );
          }
        }
        else
        {
          // The fetch is pending, so this pass stops; the enumerator calls WorkerMethod back when
          // the fetch finishes.
          loop = false;
        }

        work = false;
      }
      while( loop && ( hasNext ) );

      if( !loop )
      {
        CompletedSynchronously = false;
      }

      // Completion and the callback happen only after a fetch reports failure, which marks the end
      // of the items.
      if( !hasNext )
      {
        IsCompleted = true;

        if( AsyncCallback != null )
          AsyncCallback( this );
      }
    }

    private IEnumerable<DataRange> GetDataRangeEnumerator( IEnumerable<SelectionRange> selectionRanges )
    {
      foreach( SelectionRange selectionRange in selectionRanges )
      {
        yield return ConvertSelectionRange( selectionRange );
      }
    }

    private DataRange ConvertSelectionRange( SelectionRange selectionRange )
    {
      DataRangeContext dataRangeContext = selectionRange.DataRangeContext;
      // The range's SelectionType is passed on as a flag: true for Selection, false for any other
      // type.
      bool isSelectionRange = ( selectionRange.SelectionType == SelectionType.Selection );

      if( selectionRange.IsSingleItem )
      {
        var dataPath = selectionRange.StartRangeInfos.TargetPath;
        bool isStartInclusive = selectionRange.StartRangeInfos.IsInclusive;
        bool isEndInclusive = selectionRange.EndRangeInfos.IsInclusive;

        // A single item becomes a range whose start and end are the same path, each keeping its
        // own inclusiveness.
        return DataRange.From( isSelectionRange, dataPath, isStartInclusive, dataPath, isEndInclusive, dataRangeContext );
      }
      else
      {
        bool startInclusive;
        bool endInclusive;

        var startPath = selectionRange.GetLowerBound( out startInclusive );
        var endPath = selectionRange.GetUpperBound( out endInclusive );

        // The flags choose how the range is bounded. With neither flag, both ends are bounded.
        // With only SelectToEnd, the range runs from the lower bound on. With only
        // SelectFromStart, it runs up to the upper bound. With both flags, it covers all items.
        if( !selectionRange.SelectFromStart && !selectionRange.SelectToEnd )
        {
          return DataRange.From( isSelectionRange, startPath, startInclusive, endPath, endInclusive, dataRangeContext );
        }
        else if( !selectionRange.SelectFromStart )
        {
          return DataRange.From( isSelectionRange, startPath, startInclusive, dataRangeContext );
        }
        else if( !selectionRange.SelectToEnd )
        {
          return DataRange.To( isSelectionRange, endPath, endInclusive, dataRangeContext );
        }
        else
        {
          return DataRange.All( isSelectionRange, dataRangeContext );
        }
      }
    }

    #region IAsyncResult Members

    public System.Object AsyncState { get; private set; }

    public WaitHandle AsyncWaitHandle
    {
      get
      {
        if( m_waitHandle == null )
        {
          // Created lazily with the current state, so a handle requested after completion is
          // already signaled.
          m_waitHandle = new ManualResetEvent( IsCompleted );
        }

        return m_waitHandle;
      }
    }

    public bool CompletedSynchronously { get; private set; }

    public bool IsCompleted
    {
      get
      {
        return m_isCompleted;
      }

      private set
      {
        if( value != m_isCompleted )
        {
          m_isCompleted = value;

          // Only a transition to true signals the handle, and only if a caller has already
          // requested one.
          if( value && m_waitHandle != null )
            m_waitHandle.Set();
        }
      }
    }

    #endregion IAsyncResult Members
  }
}
