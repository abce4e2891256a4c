/*
 * Wraps a synchronous data source enumerator and writes a log entry around each call and event
 * passing through it. Construction subscribes to the child's IndexChanged, ItemCountChanged and
 * HasPendingRequestsChanged events. The handlers re-raise those events from this wrapper's own
 * backing events and log whether anyone was listening. Dispose removes those subscriptions before
 * the base class releases the child. Move, fetch, group, first-level and enumerator calls go to
 * the child with the arguments logged before and the results after; HasPendingRequests is
 * forwarded without logging.
 */
#region Usings...

using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;

#endregion

#pragma warning disable 1587, 1591

namespace Xceed.Silverlight.Data
{
  internal class SyncDebugLogDataSourceEnumerator : SyncDebugLogEnumerator<DataPath>, ISyncDataSourceEnumerator
  {
    #region Constructor...

    public SyncDebugLogDataSourceEnumerator( ISyncDataSourceEnumerator childEnumerator )
      : base( childEnumerator )
    {
      this.Initialize();
    }

    public SyncDebugLogDataSourceEnumerator( ISyncDataSourceEnumerator childEnumerator, Action<string> logger )
      : base( childEnumerator, logger )
    {
      this.Initialize();
    }

    /// <summary>
    /// Runs after the base constructor has stored the child, which DataSourceEnumerator reads; each
    /// constructor calls it once, so the wrapper listens to the child once.
    /// </summary>
    private void Initialize()
    {
      ISyncDataSourceEnumerator sourceEnumerator = this.DataSourceEnumerator;
      sourceEnumerator.IndexChanged += this.DataSourceEnumerator_IndexChanged;
      sourceEnumerator.ItemCountChanged += this.DataSourceEnumerator_ItemCountChanged;
      sourceEnumerator.HasPendingRequestsChanged += this.DataSourceEnumerator_HasPendingRequestsChanged;
    }


    #endregion

    #region Public properties...

    public long Index
    {
      get
      {
        long index = this.DataSourceEnumerator.Index;
        LogManager.LogSingle( "Index_get", index );
        return index;
      }
    }

    /// <summary>
    /// Casts the base class's untyped child; a child that does not implement
    /// ISyncDataSourceEnumerator throws InvalidCastException here.
    /// </summary>
    private ISyncDataSourceEnumerator DataSourceEnumerator
    {
      get { return (ISyncDataSourceEnumerator)this.ChildEnumerator; }
    }

    #endregion Public properties...

    #region Protected methods...

    protected override void Dispose( bool disposing )
    {
      // Unsubscribing on an explicit dispose stops the child's events from holding a reference to
      // this wrapper; base.Dispose runs in both cases.
      if( disposing )
      {
        ISyncDataSourceEnumerator sourceEnumerator = this.DataSourceEnumerator;
        sourceEnumerator.IndexChanged -= this.DataSourceEnumerator_IndexChanged;
        sourceEnumerator.ItemCountChanged -= this.DataSourceEnumerator_ItemCountChanged;
        sourceEnumerator.HasPendingRequestsChanged -= this.DataSourceEnumerator_HasPendingRequestsChanged;
      }

      base.Dispose( disposing );
    }

    #endregion Protected methods...

    #region Public methods...

    public bool MoveAndFetch( bool approximateMove, long expectedMoveCount,
                              int expectedFetchCount, out long? actualMoveCount,
                              out ICollection<DataPath> fetchedItems, out RelativeOffset endPositionOffset,
                              out EstimateInt64 totalCount )
    {
      // The move count is labelled approx or precise from approximateMove, e.g. an approximate
      // request of 5 logs "5 (approx)"; the after-entry reuses the label with the actual count.
      string moveCountLog = String.Format( "{0} ({1})", expectedMoveCount, ( approximateMove ? "approx" : "precise" ) );
      LogManager.LogBefore( "MoveAndFetch (typed)", "move=" + moveCountLog, "fetch=" + expectedFetchCount );
      bool result = this.DataSourceEnumerator.MoveAndFetch( approximateMove, expectedMoveCount,
                                                            expectedFetchCount, out actualMoveCount, out fetchedItems, out endPositionOffset, out totalCount );
      moveCountLog = String.Format( "{0} ({1})", actualMoveCount, ( approximateMove ? "approx" : "precise" ) );
      LogManager.LogR( "MoveAndFetch (typed)", result, "move=" + moveCountLog, FormatFetchedItems( fetchedItems.ConvertToNonGeneric() ) );
      return result;
    }

    public GroupFetchResult FetchGroup( DataPath groupPath, GroupTarget groupTarget, int expectedFetchCount )
    {
      LogManager.LogBefore( "FetchGroup", "group=" + groupPath, "groupTarget=" + groupTarget,
                            "fetch=" + expectedFetchCount );
      GroupFetchResult result = this.DataSourceEnumerator.FetchGroup( groupPath, groupTarget, expectedFetchCount );
      // The logged result is whether the group fetch ended out of bounds, followed by the summary
      // of fetched items.
      LogManager.LogR( "FetchGroup", result.EndPositionObject.IsOutOfBound, FormatFetchedItems( result.FetchedItems.ConvertToNonGeneric() ) );
      return result;
    }

    public bool IsFirst( DataPath path, int levelDepth )
    {
      // Logged under the name IsLevelFirst, with the depth written before the path.
      LogManager.LogBefore( "IsLevelFirst", levelDepth, path );
      bool result = this.DataSourceEnumerator.IsFirst( path, levelDepth );
      LogManager.LogR( "IsLevelFirst", result, levelDepth, path );
      return result;
    }

    private void DataSourceEnumerator_ItemCountChanged( object sender, EventArgs e )
    {
      // Re-raises with this wrapper as sender and EventArgs.Empty, dropping the child's args; with
      // no subscribers, only a Not Handled entry is written.
      if( _ItemCountChanged != null )
      {
        LogManager.LogBefore( "ItemCountChanged_event..." );
        _ItemCountChanged( this, EventArgs.Empty );
        LogManager.LogAfter( "ItemCountChanged_event. Handled" );
      }
      else
      {
        LogManager.LogSingle( "ItemCountChanged_event. Not Handled" );
      }
    }

    private void DataSourceEnumerator_IndexChanged( object sender, IndexChangedEventArgs e )
    {
      if( _IndexChanged != null )
      {
        LogManager.LogBefore( "IndexChanged_event..." );
        // The child's IndexChangedEventArgs are passed on unchanged; only the sender becomes this
        // wrapper.
        _IndexChanged( this, e );
        LogManager.LogAfter( "IndexChanged_event. Handled" );
      }
      else
      {
        LogManager.LogSingle( "IndexChanged_event. Not Handled" );
      }
    }

    private void DataSourceEnumerator_HasPendingRequestsChanged( object sender, EventArgs e )
    {
      if( _HasPendingRequestsChanged != null )
      {
        LogManager.LogBefore( "HasPendingRequestsChanged_event..." );
        _HasPendingRequestsChanged( this, e );
        LogManager.LogAfter( "HasPendingRequestsChanged_event. Handled" );
      }
      else
      {
        LogManager.LogSingle( "HasPendingRequestsChanged_event. Not Handled" );
      }
    }

    #endregion Public methods...

    #region IAsyncDataSourceEnumerator Members

    public long ItemCount
    {
      get
      {
        long itemCount = this.DataSourceEnumerator.ItemCount;
        LogManager.LogSingle( "ItemCount_get", itemCount );
        return itemCount;
      }
    }

    #endregion Public properties...

    #region Public events...

    /// <summary>
    /// Backing events for the public accessors below. The handlers above raise these, so
    /// subscribers see this wrapper as the sender rather than the child.
    /// </summary>
    private event EventHandler<IndexChangedEventArgs> _IndexChanged;

    public event EventHandler<IndexChangedEventArgs> IndexChanged
    {
      add { _IndexChanged += value; }

      remove { _IndexChanged -= value; }
    }

    private event EventHandler _ItemCountChanged;

    public event EventHandler ItemCountChanged
    {
      add { _ItemCountChanged += value; }

      remove { _ItemCountChanged -= value; }
    }

    #endregion Public events...

    #region IPendingRequests Members

    public bool HasPendingRequests
    {
      // Unlike Index and ItemCount, this read is not logged.
      get { return this.DataSourceEnumerator.HasPendingRequests; }
    }

    private event EventHandler _HasPendingRequestsChanged;

    public event EventHandler HasPendingRequestsChanged
    {
      add { _HasPendingRequestsChanged += value; }
      remove { _HasPendingRequestsChanged -= value; }
    }

    #endregion

    #region IEnumerator Members

    #region Properties...

    public virtual DataPath Current
    {
      get
      {
        LogManager.LogBefore( "Current_get" );
        // Reads the child through IEnumerator<DataPath>, so the untyped getter below also calls
        // the child's typed Current but logs under its own name.
        DataPath item = ((IEnumerator<DataPath>)this.DataSourceEnumerator).Current;
        LogManager.LogR( "Current_get", item );
        return item;
      }
    }

    object IEnumerator.Current
    {
      get
      {
        LogManager.LogBefore( "Current_get (untyped)" );
        object item = ((IEnumerator<DataPath>)this.DataSourceEnumerator).Current;
        LogManager.LogR( "Current_get (untyped)", item );
        return item;
      }
    }

    #endregion

    #region Methods...

    public virtual bool MoveNext()
    {
      LogManager.LogBefore( "MoveNext" );
      bool result = ((IEnumerator)this.DataSourceEnumerator).MoveNext();
      LogManager.LogR( "MoveNext", result );
      return result;
    }

    public virtual void Reset()
    {
      LogManager.LogBefore( "Reset" );
      ((IEnumerator)this.DataSourceEnumerator).Reset();
      LogManager.LogAfter( "Reset" );
    }

    #endregion Methods...


    #endregion
  }
}
