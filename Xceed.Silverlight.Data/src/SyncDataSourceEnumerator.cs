/*
 * Presents an asynchronous data source enumerator through the synchronous
 * ISyncDataSourceEnumerator and IEnumerator contracts. Properties, events and the move, fetch and
 * first-check calls are forwarded to the wrapped DataSourceEnumeratorBase through its synchronous
 * helpers, while Reset runs the begin and end calls back to back. Current and MoveNext are both
 * built on MoveAndFetch, so each read of Current asks the source again rather than returning a
 * stored item.
 */
#region Usings...

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;


#endregion

namespace Xceed.Silverlight.Data
{
  internal class SyncDataSourceEnumerator : AsyncToSyncEnumerator<DataPath>, ISyncDataSourceEnumerator
  {
    #region private members...

    private bool m_disposed;

    #endregion

    #region Constructor...

    internal SyncDataSourceEnumerator( DataSourceEnumeratorBase asyncEnumerator )
      : base( asyncEnumerator )
    {
    }

    #endregion

    #region Public properties...

    public long Index
    {
      get { return this.AsyncEnumerator.Index; }
    }

    public long ItemCount
    {
      get { return this.AsyncEnumerator.ItemCount; }
    }

    #endregion Public properties...

    #region Private properties...

    private DataSourceEnumeratorBase AsyncEnumerator
    {
      get { return (DataSourceEnumeratorBase)this.ChildEnumerator; }
    }

    #endregion Private properties...

    #region Public events...

    /// <summary>
    /// Handlers are added to the wrapped enumerator directly, so this class keeps no subscriber
    /// list of its own.
    /// </summary>
    public event EventHandler<IndexChangedEventArgs> IndexChanged
    {
      add { this.AsyncEnumerator.IndexChanged += value; }
      remove { this.AsyncEnumerator.IndexChanged -= value; }
    }

    public event EventHandler ItemCountChanged
    {
      add { this.AsyncEnumerator.ItemCountChanged += value; }
      remove { this.AsyncEnumerator.ItemCountChanged -= value; }
    }

    #endregion Public events...

    #region Public methods...

    public bool MoveAndFetch( bool approximateMove, long expectedMoveCount,
                              int expectedFetchCount, out long? actualMoveCount,
                              out ICollection<DataPath> fetchedItems, out RelativeOffset endPositionOffset,
                              out EstimateInt64 totalCount )
    {
      return this.AsyncEnumerator.SyncMoveAndFetch( approximateMove, expectedMoveCount,
                                                    expectedFetchCount, out actualMoveCount, out fetchedItems, out endPositionOffset, out totalCount );
    }

    public GroupFetchResult FetchGroup( DataPath groupPath, GroupTarget groupTarget, int expectedFetchCount )
    {
      return this.AsyncEnumerator.SyncFetchGroup( groupPath, groupTarget, expectedFetchCount );
    }

    public void Reset()
    {
      // No callback or state is needed because the call is ended immediately within Reset.
      IAsyncResult asyncResult = this.AsyncEnumerator.BeginReset( null, null );
      this.AsyncEnumerator.EndReset( asyncResult );
    }

    public bool IsFirst( DataPath path, int levelDepth )
    {
      return this.AsyncEnumerator.IsFirst( path, levelDepth );
    }

    public bool HasPendingRequests
    {
      get { return this.AsyncEnumerator.HasPendingRequests; }
    }

    public event EventHandler HasPendingRequestsChanged
    {
      add { this.AsyncEnumerator.HasPendingRequestsChanged += value; }
      remove { this.AsyncEnumerator.HasPendingRequestsChanged -= value; }
    }

    #endregion Public methods...

    #region Protected methods...

    protected override void Dispose( bool disposing )
    {
      // The flag makes repeated Dispose calls do nothing. The wrapped enumerator is disposed only
      // on an explicit dispose, and the finally block runs the base cleanup even if that dispose
      // throws.
      if( !this.m_disposed )
      {
        try
        {
          if( disposing )
          {
            this.AsyncEnumerator.Dispose();
          }
          m_disposed = true;
        }
        finally
        {
          base.Dispose( disposing );
        }
      }
    }

    #endregion Protected methods...

    #region IEnumerator Members

    #region Properties...

    public DataPath Current
    {
      get
      {
        long? actualMoveCount;
        ICollection<DataPath> fetchedItems;
        RelativeOffset endPositionOffset;
        EstimateInt64 totalCount;

        // A move of 0 with a fetch of 1 reads the item at the current position without moving;
        // false means the position is before the first or after the last item.
        if( !this.MoveAndFetch( false, 0, 1, out actualMoveCount, out fetchedItems,
                                out endPositionOffset, out totalCount ) )
        {
          throw new InvalidOperationException( "Current is before first or after last." );
        }

        // Relies on a successful fetch returning at least one item.
        return fetchedItems.First();
      }
    }

    object IEnumerator.Current
    {
      get { return this.Current; }
    }

    #endregion Properties...

    #region Methods...

    public bool MoveNext()
    {
      long? actualMoveCount;
      ICollection<DataPath> fetchedItems;
      RelativeOffset endPositionOffset;
      EstimateInt64 totalCount;

      // Moves one step and fetches nothing; the item is read later through Current.
      return this.MoveAndFetch( false, 1, 0, out actualMoveCount, out fetchedItems,
                                out endPositionOffset, out totalCount );
    }

    #endregion Methods...


    #endregion
  }
}
