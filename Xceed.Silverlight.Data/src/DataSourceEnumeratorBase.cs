using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

namespace Xceed.Silverlight.Data
{
  internal abstract class DataSourceEnumeratorBase : AsyncParentEnumerator<DataPath>, IAsyncDataSourceEnumerator, IAsyncEnumerator<DataPath>, IAsyncEnumerator, IDataEnumerator, IDisposable, IDataSourceEnumerator, IPendingRequests
  {
    private static readonly Guid ResetCallId = DataUtils.CreateCallId();
    private static readonly Guid GroupFetchCallId = DataUtils.CreateCallId();

    private EventHandler<IndexChangedEventArgs> m_indexChanged;
    private EventHandler m_itemCountChanged;
    private EventHandler m_hasPendingRequestsChanged;

    #region Private Fields

    // When true, different target positions (e.g. MoveNext, MoveFirst,
    // MovePrevious, MoveLast) move onto approximate positions instead of
    // calculating the exact position.
    private bool m_enableApproximateMoves = true;

    private EstimateItemCount m_itemCount = new EstimateItemCount( 0, true, true );
    private RelativeOffset m_currentOffset = new RelativeOffset( 0, ReferencePoint.Start );
    private SourcePosition m_currentPosition = SourcePosition.BeforeFirst;

    private bool m_disposed = false;

    #endregion private Fields

    #region Private Constants

    /// <summary>
    /// Defines an approximate ratio of projected results being kept from either side of the current position.
    /// The estimate is adjusted when the item count is estimated or when the postion is estimated.
    /// </summary>
    static readonly double IndexAdjustmentRatio = 0.1;

    #endregion


    #region Constructors

    /// <summary>
    /// Initializes a new instance of the DataSourceEnumeratorBase class with the specified child enumerator.
    /// </summary>
    /// <param name="childEnumerator">The enumerator over which to base the new object.</param>
    /// <remarks>IndexChanged Event does not rely on ItemCountChanged event being raised before.</remarks>
    internal DataSourceEnumeratorBase( IAsyncEnumerator<DataPath> childEnumerator, IEnumerable<GroupCacheEnumeratorBase> groupCacheEnumerators, IPendingRequests pendingRequestSource, IGroupDataHelper dataSourceHelper, GroupHandler groupHandler )
      : base( childEnumerator )
    {
      if( dataSourceHelper == null )
        throw new ArgumentNullException( "dataSourceHelper" );

      if( groupHandler == null )
        throw new ArgumentNullException( "groupHandler" );

      if( groupCacheEnumerators != null )
      {
        m_groupCacheEnumerators = groupCacheEnumerators;
      }
      else
      {
        m_groupCacheEnumerators = Enumerable.Empty<GroupCacheEnumeratorBase>();
      }

      m_dataSourceHelper = dataSourceHelper;
      m_groupHandler = groupHandler;
      m_groupHandler.ExpansionChanging += this.OnExpansionChanging;

      m_pendingRequestSource = pendingRequestSource;
      if( m_pendingRequestSource != null )
        m_pendingRequestSource.HasPendingRequestsChanged += this.OnHasPendingRequestsChanged;
    }
    #endregion

    #region Properties

    #region Index Property

    public long Index
    {
      get
      {
        if( m_disposed )
          throw new ObjectDisposedException( "The enumerator has been disposed." );

        // An offset counted from the finish converts to a zero-based index as count minus offset.
        // Example: count 10 and offset 1 give index 9.
        if( m_currentOffset.ReferencePosition != ReferencePoint.Start )
          return m_itemCount.Value - m_currentOffset.Value;

        // An offset counted from the start is one-based, so offset 1 is index 0 and offset 0
        // (before first) is -1.
        return m_currentOffset.Value - 1;
      }
    }

    #endregion

    #region ItemCount Property

    public long ItemCount
    {
      get
      {
        if( m_disposed )
          throw new ObjectDisposedException( "The enumerator has been disposed." );

        return m_itemCount.Value;
      }
    }

    protected EstimateItemCount ItemCountEstimate
    {
      get
      {
        return m_itemCount;
      }
    }

    protected RelativeOffset CurrentOffset
    {
      get
      {
        return m_currentOffset;
      }
    }

    internal SourcePosition CurrentPosition
    {
      get
      {
        return m_currentPosition;
      }
      private set
      {
        if( value == null )
          throw new ArgumentNullException( "CurrentPosition" );

        m_currentPosition = value;
      }
    }

    internal bool EnableApproximateMoves
    {
      get
      {
        return m_enableApproximateMoves;
      }
      set
      {
        m_enableApproximateMoves = value;
      }
    }

    internal bool PreventEstimateIndex
    {
      get;
      set;
    }

    internal bool ProviderSupportGroupCount
    {
      get;
      set;
    }
    #endregion

    #endregion

    #region Events

    public event EventHandler<IndexChangedEventArgs> IndexChanged
    {
      add
      {
        // This loop makes lock-free subscription safe: it retries until no concurrent add or
        // remove has replaced the delegate.
        EventHandler<IndexChangedEventArgs> orig = m_indexChanged;
        EventHandler<IndexChangedEventArgs> comp;
        do
        {
          comp = orig;
          EventHandler<IndexChangedEventArgs> newEvent = (EventHandler<IndexChangedEventArgs>)Delegate.Combine( comp, value );
          orig = Interlocked.CompareExchange( ref m_indexChanged, newEvent, comp );
        }
        while( orig != comp );
      }
      remove
      {
        EventHandler<IndexChangedEventArgs> orig = m_indexChanged;
        EventHandler<IndexChangedEventArgs> comp;
        do
        {
          comp = orig;
          EventHandler<IndexChangedEventArgs> newEvent = (EventHandler<IndexChangedEventArgs>)Delegate.Remove( comp, value );
          orig = Interlocked.CompareExchange( ref m_indexChanged, newEvent, comp );
        }
        while( orig != comp );
      }
    }

    protected virtual void RaiseIndexChanged( long oldValue, long newValue )
    {
      var eh = m_indexChanged;
      if( eh != null )
        eh( this, new IndexChangedEventArgs( oldValue, newValue ) );
    }

    public event EventHandler ItemCountChanged
    {
      add
      {
        EventHandler orig = m_itemCountChanged;
        EventHandler comp;
        do
        {
          comp = orig;
          EventHandler newEvent = ( EventHandler )Delegate.Combine( comp, value );
          orig = Interlocked.CompareExchange( ref m_itemCountChanged, newEvent, comp );
        }
        while( orig != comp );
      }
      remove
      {
        EventHandler orig = m_itemCountChanged;
        EventHandler comp;
        do
        {
          comp = orig;
          EventHandler newEvent = ( EventHandler )Delegate.Remove( comp, value );
          orig = Interlocked.CompareExchange( ref m_itemCountChanged, newEvent, comp );
        }
        while( orig != comp );
      }
    }

    protected virtual void RaiseItemCountChanged()
    {
      var eh = m_itemCountChanged;
      if( eh != null )
        eh( this, EventArgs.Empty );
    }

    #endregion

    #region Methods

    #region Public Methods

    #region Move

    /// <summary>
    /// Moves the enumerator to some unknown position over the next numberToMove
    /// positions of the underlying enumerator. Moving to the position relative to
    /// the beginning of the enumerator, such as "number 1/100". As a result of this
    /// operation the "Current" property will return some value and the "CurrentOffset"
    /// will return 1/100 (or 1:1300 either way if these values are known already).
    /// If the target position exceeds the are space the enumerator is moved to either
    /// the first item in the range (previous move) or to the end of the range (next move).
    /// </summary>
    /// <param name="approximateMove">If true, the underlying enumerator is responsible
    /// for choosing the exact operation it performs (for instance, if you call "MoveNext",
    /// it can do something other than that, as long as the effect is exactly like
    /// calling MoveNext a number of times corresponding to numberToMove).If false,
    /// the exact operation specified is performed on the underlying enumerator.</param>
    /// <param name="expectedMoveCount">The number of items the enumerator should be moved.
    /// May be positive, zero or negative, indicating movement in either one direction or another.</param>
    /// <param name="expectedFetchCount">The number of items to retrieve after moving.
    /// May be positive or negative, indicating available after or available before fetching.
    /// No attempt is made to retrieve more data if the enumerator is already at its limit
    /// (i.e., if there are no more items available).</param>
    /// <param name="userCallback">The AsyncCallback delegate.</param>
    /// <param name="asyncState">An object containing state information for this asynchronous request.</param>
    /// <returns>The result of the asynchronous move and fetch operation.</returns>
    public IMoveAndFetchAsyncResult BeginMoveAndFetch( bool approximateMove, long expectedMoveCount, int expectedFetchCount, AsyncCallback userCallback, object asyncState )
    {
      // Apply EnableApproximateMoves value.
      approximateMove = ( approximateMove && this.EnableApproximateMoves );

      // Create parameters
      JumpMoveAndFetchParameters parameters = new JumpMoveAndFetchParameters(
         m_currentPosition,
         expectedMoveCount,
         expectedFetchCount,
         approximateMove );

      return this.BeginJumpMoveAndFetch( parameters, userCallback, asyncState );
    }

    public MoveAndFetchResult<DataPath> EndMoveAndFetch( IMoveAndFetchAsyncResult asyncResult )
    {
      JumpMoveAndFetchAsyncResult arBase = ( JumpMoveAndFetchAsyncResult )asyncResult;
      JumpMoveAndFetchResult<DataPath> result = this.EndJumpMoveAndFetch( arBase );

      return new MoveAndFetchResult<DataPath>(
        result.ActualMoveCount,
        result.FetchedItems,
        result.ApproximateMove,
        result.ExpectedMoveCount,
        result.ExpectedFetchCount,
        result.Result,
        result.EndPositionOffset,
        result.TotalCount );
    }

    protected JumpMoveAndFetchAsyncResult BeginBaseJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      return base.BeginJumpMoveAndFetch( parameters, userCallback, asyncState );
    }

    protected JumpMoveAndFetchResult<DataPath> EndBaseJumpMoveAndFetch( JumpMoveAndFetchAsyncResult asyncResult )
    {
      return base.EndJumpMoveAndFetch( asyncResult );
    }

    #endregion Move

    #region Jump

    public override JumpMoveAndFetchResult<DataPath> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult asyncResult )
    {
      JumpMoveAndFetchResult<DataPath> results = base.EndJumpMoveAndFetch( asyncResult );

      // To invoke compare we need to cache the current position before updating it.
      SourcePosition oldPosition = m_currentPosition;

      // Update the current position.
      m_currentPosition = results.EndPositionObject;

      // Get the compare value between the old and new position.
      int compareResults = m_dataSourceHelper.Compare( oldPosition, results.SourcePosition );

      // Use this information to adjust the fetchStartPosition if the is an IndexAdjustment.
      FetchStartPosition fetchStartPosition = FetchStartPosition.SameAsInitial;
      // The result of the comparison picks which side of the window the index estimate is
      // recentred toward.
      if( compareResults < 0 )
      {
        fetchStartPosition = FetchStartPosition.After;
      }
      else if( compareResults > 0 )
      {
        fetchStartPosition = FetchStartPosition.Before;
      }

      this.HandleDisplacement(
        fetchStartPosition, 
        results.GetTotalDisplacement(),
        this.HandleUnsupportedEstimateIndex(results.EndPositionOffset),
        results.TotalCount );

      // Runs after HandleDisplacement so the margins apply to the freshly set offset and count.
      AdjustIndexRelativePosition();

      return results;
    }

    #endregion Jump

    #region Fetch Group
    public IAsyncResult BeginFetchGroup( DataPath groupPath, GroupTarget groupTarget, int expectedFetchCount, AsyncCallback userCallback, object asyncState )
    {
      // A zero fetch count is rejected because its sign chooses the direction of the fetch.
      if( expectedFetchCount == 0 )
        throw new ArgumentException( "expectedFetchCount must be less than or greater than zero.", "expectedFetchCount" );

      ContextAsyncResult cpAr = new ContextAsyncResult( GroupFetchCallId, userCallback, asyncState );
      cpAr.CallContext = new Tuple<int, GroupTarget>( expectedFetchCount, groupTarget );

      // Moving backward into the previous group needs two calls. The first fetches one item before
      // the group to find the previous group's path, and the second fetches from that group.
      bool loadPreviousGroup = ( groupTarget == GroupTarget.Previous && expectedFetchCount > 0 )
                        || ( groupTarget == GroupTarget.Next && expectedFetchCount < 0 );

      var fetchStartPosition = ( ( groupTarget == GroupTarget.Next )
                               || ( groupTarget == GroupTarget.CurrentGroup && expectedFetchCount < 0 ) )
                          ? StartPosition.After : StartPosition.Before;

      if( !loadPreviousGroup )
      {
        JumpMoveAndFetchParameters parameters = new JumpMoveAndFetchParameters(
          CreateGroupFetchSourcePosition( groupPath, fetchStartPosition ), 0, expectedFetchCount, false );

        cpAr.Start(
          ( callback, state ) =>
          {
            return this.BeginBaseJumpMoveAndFetch( parameters, callback, state );
          },
          ( parentAr, ar ) =>
          {
            JumpMoveAndFetchResult<DataPath> results = this.EndBaseJumpMoveAndFetch( ( JumpMoveAndFetchAsyncResult )ar );
            GroupFetchResult fetchResults = new GroupFetchResult( results.FetchedItems, results.EndPositionObject, results.EndPositionOffset, results.TotalCount );
            return new DependentCallResult( fetchResults );
          } );
      }
      else
      {
        JumpMoveAndFetchParameters firstCallParams = new JumpMoveAndFetchParameters(
          CreateGroupFetchSourcePosition( groupPath, fetchStartPosition ), 0, -DataUtils.GetUnit( expectedFetchCount ), false );

        cpAr.Start(
          ( callback, state ) =>
          {
            return this.BeginBaseJumpMoveAndFetch( firstCallParams, callback, state );
          },
          ( parentAr, ar ) =>
          {
            JumpMoveAndFetchResult<DataPath> firstCallResults = this.EndBaseJumpMoveAndFetch( ( JumpMoveAndFetchAsyncResult )ar );

            // No item before this group means it is the first group, so the second call is skipped
            // and no items are returned.
            if( firstCallResults.FetchedItems == null )
            {
              /* no more items were fetched, so no need to call second time. We are in the very first
               * group at the beginning of the collection.
               */
              GroupFetchResult earlyGroupResults = new GroupFetchResult( null, firstCallResults.EndPositionObject, firstCallResults.EndPositionOffset, firstCallResults.TotalCount );
              return new DependentCallResult( earlyGroupResults );
            }

            DataPath firstGroupPath = firstCallResults.FetchedItems.First();
            // The fetched item may be nested deeper, so its ancestor at the requested group depth
            // is used.
            if( firstGroupPath.Depth > groupPath.Depth )
            {
              firstGroupPath = firstGroupPath.CreateAncestorPath( groupPath.Depth );
            }

            JumpMoveAndFetchParameters secondCallParams = new JumpMoveAndFetchParameters(
              CreateGroupFetchSourcePosition( firstGroupPath, fetchStartPosition ), 0, expectedFetchCount, false );

            Func<AsyncCallback, object, IAsyncResult> secondCall = ( callback, state ) =>
            {
              return this.BeginBaseJumpMoveAndFetch( secondCallParams, callback, state );
            };

            Func<AsyncResult, IAsyncResult, DependentCallResult> secondCallback = ( firstParentAr, aRes ) =>
            {
              JumpMoveAndFetchResult<DataPath> secondCallResults = this.EndBaseJumpMoveAndFetch( ( JumpMoveAndFetchAsyncResult )aRes );

              // The first call's result is expected to travel as the async state of the second
              // call. A missing result is treated as an internal error.
              JumpMoveAndFetchResult<DataPath> firstCallResultFromState = aRes.AsyncState as JumpMoveAndFetchResult<DataPath>;
              if( firstCallResultFromState == null )
                throw new DataInternalException();

              // The count from the second call is preferred. The first call's count is only a
              // fallback, and it is downgraded to an estimate.
              EstimateInt64 totalCount = ( secondCallResults.TotalCount != null )
                             ? secondCallResults.TotalCount
                             : firstCallResultFromState.TotalCount.ToEstimate();

              GroupFetchResult fetchResults = new GroupFetchResult( secondCallResults.FetchedItems, secondCallResults.EndPositionObject, secondCallResults.EndPositionOffset, totalCount );
              return new DependentCallResult( fetchResults );
            };

            return new DependentCallResult( firstCallResults, secondCall, secondCallback );
          } );
      }

      return cpAr;
    }

    public GroupFetchResult EndFetchGroup( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( GroupFetchCallId );

      GroupFetchResult results = asyncResult.GetCallResult<GroupFetchResult>();
      var context = asyncResult.GetCallContext<Tuple<int, GroupTarget>>();
      var expectedFetchCount = context.Item1;
      var groupTarget = context.Item2;

      // Must be updated before HandleDisplacement, which does not read the position but leaves the
      // enumerator at the end of the fetch.
      m_currentPosition = results.EndPositionObject;

      FetchStartPosition fetchStartPosition;
      if( groupTarget == GroupTarget.Previous )
      {
        fetchStartPosition = FetchStartPosition.Before;
      }
      else if( groupTarget == GroupTarget.Next )
      {
        fetchStartPosition = FetchStartPosition.After;
      }
      else if( expectedFetchCount < 0 )
      {
        fetchStartPosition = FetchStartPosition.After;
      }
      else
        fetchStartPosition = FetchStartPosition.Before;

      this.HandleDisplacement( fetchStartPosition,
          results.GetFetchDisplacement( expectedFetchCount ),
          this.HandleUnsupportedEstimateIndex( results.EndPositionOffset ),
          results.TotalCount );

      AdjustIndexRelativePosition();

      return results;
    }

    //-------------------------------------------------------------------
    /// <summary>
    /// Creates DataSource spesific implementation of SourcePosition that is used to move the position
    /// either to before or after the specified group. This requires different implementation for 
    /// hierarchical and flat providers, because hierarchical providers adjust group path to
    /// point to the first item under (or wrapped by) the specified group.
    /// </summary>
    /// <param name="groupPath">Group path to move the current position to.</param>
    /// <param name="fetchStartPosition">Desired start position</param>
    /// <returns>Source position</returns>
    public virtual SourcePosition CreateGroupFetchSourcePosition( DataPath groupPath, StartPosition fetchStartPosition )
    {
      return m_dataSourceHelper.CreateSortPosition( groupPath, fetchStartPosition );
    }

    #endregion


    #region Reset

    public IAsyncResult BeginReset( AsyncCallback userCallback, object asyncState )
    {
      AsyncResult arBase = new AsyncResult( ResetCallId, userCallback, asyncState );

      // Reset finishes synchronously. Only EndReset moves the position back before the first item.
      arBase.StartSync( new ResetResult() );

      return arBase;
    }

    public ResetResult EndReset( IAsyncResult resetAsyncResult )
    {
      resetAsyncResult.ValidateCallEnd( ResetCallId );

      m_currentPosition = SourcePosition.BeforeFirst;

      return resetAsyncResult.GetCallResult<ResetResult>();
    }

    #endregion
    #endregion

    #region Protected Methods

    protected virtual void ExpansionChanging( ExpansionChangedEventArgs e )
    {
      // Group caches are notified before the current position is adjusted, on every expansion
      // change.
      foreach( GroupCacheEnumeratorBase groupCacheEnumerator in m_groupCacheEnumerators )
      {
        groupCacheEnumerator.ExpansionChanging(
                   e.Action,
                   e.Path
               );
      }

      ItemPosition currentItemPosition = this.CurrentPosition as ItemPosition;
      if( currentItemPosition == null )
        return;

      DataPath dataPath = (DataPath)currentItemPosition.Item;

      // If any group is all collapsed we don't have have to do anything with 
      // the CurrentPosition, since it either is Before or after the first item of that
      // group, or before or after the list. Before or after a group on the other hand is a
      // valid position when CurrentPosition is in the collapsing group though, and has to be updated
      // (since we don't want to move CurrentPosition when it's in another group).
      if( e.Action == ExpansionAction.CollapseAll || e.Action == ExpansionAction.Collapse )
      {
        DataPath newCurrentPath = null;
        if( e.Action == ExpansionAction.Collapse )
        {
          // Collapsing a group that contains the current item moves the current position onto the
          // group itself, because its children stop being reachable.
          if( e.Path.IsAncestorOf( dataPath ) )
            newCurrentPath = e.Path;
        }
        else
        {
          DataPath groupPath = m_dataSourceHelper.GetGroupPath( dataPath );
          // CollapseAll at some depth moves the current item up to its ancestor at that depth when
          // it sits at or below it.
          if( e.ExpansionDepth <= groupPath.Depth )
            newCurrentPath = dataPath.CreateAncestorOrSamePath( e.ExpansionDepth );
        }

        if( newCurrentPath != null )
        {
          CurrentPosition = new ItemPosition( newCurrentPath );
        }
      }
      else
      {
        DataPath groupPath = m_dataSourceHelper.GetGroupPath( dataPath );

        // Only a current position that is a group row itself can be expanded in place. It becomes
        // a position before that group's first child.
        if( groupPath.Depth == dataPath.Depth )
        {
          // If new group is expanded we want to move from item to position
          // by creating something like a Before group position.

          if( ( e.Action == ExpansionAction.Expand && e.Path.Equals( dataPath ) )
            || ( e.Action == ExpansionAction.ExpandAll && groupPath.Depth == e.ExpansionDepth ) )
          {
            CurrentPosition = m_dataSourceHelper.CreateSortPosition( dataPath, StartPosition.Before );
          }
        }
      }
    }

    protected override void ChildDataChanged( DataChangedEventArgs args )
    {
      if( m_disposed )
        throw new ObjectDisposedException( "The enumerator has been disposed." );

      if( args.Action == DataChangedAction.Replace )
      {
        HandleCurrentReplace( ( DataPath )args.OldItem, ( DataPath )args.NewItem );
      }
      else if( args.Action == DataChangedAction.Add )
      {
        RelativeOffset newOffset = m_currentOffset;

        // If the added item is prior to the current position we need to increment
        // the relative offset, since the added item is moving the item after the new item
        // out if the range of the enumerator.
        if( m_dataSourceHelper.Compare( m_currentPosition, (DataPath)args.NewItem ) > 0 )
          newOffset = DataUtils.CalculateRelativeOffset( m_currentOffset, 1 );

        SetCountValues(
            newOffset,
            new EstimateItemCount( m_itemCount.Value + 1, m_itemCount.IsEstimate, m_itemCount.IsBasedOnOffset ) );
      }
      else if( args.Action == DataChangedAction.Remove )
      {
        RelativeOffset newCurrentOffset;
        SourcePosition newCurrentPosition;

        HandleCurrentRemove( ( DataPath )args.OldItem, args.RemovePosition, out newCurrentPosition, out newCurrentOffset );

        RelativeOffset newOffset;
        // A removal before the current position brings the offset one step closer.
        if( m_dataSourceHelper.Compare( m_currentPosition, (DataPath)args.OldItem ) > 0 )
        {
          newOffset = DataUtils.CalculateRelativeOffset( m_currentOffset, -1 ); // move offset by one closer to 0; handle 0 and "cross-over" cases
        }
        else
        {
          newOffset = m_currentOffset; // no change
        }

        // When the removed item was the current one and it snapped to an end, that offset replaces
        // the shifted one.
        RelativeOffset updatedOffset = ( newCurrentOffset != null ) ? newCurrentOffset : newOffset;

        EstimateItemCount updatedCount = new EstimateItemCount( m_itemCount.Value - 1, m_itemCount.IsEstimate, m_itemCount.IsBasedOnOffset );

        // If the count is based on the offset we need to update the current count value based on the updated offset.
        if( newCurrentOffset != null && updatedCount.IsBasedOnOffset )
        {
          updatedCount = CalculateNewCountBasedOnOffsets( newOffset, newCurrentOffset, updatedCount );
        }

        SetCountValues( updatedOffset, updatedCount );

        // Adjust the CurrentPosition depending on the RemovePosition.
        args = new DataChangedEventArgs( DataChangedAction.Remove, args.OldItem, args.RemovePosition, newCurrentPosition );
      }

      base.ChildDataChanged( args );
    }

    protected bool HandleCurrentRemove( DataPath removed, SourcePosition removePosition, out SourcePosition newCurrentPosition, out RelativeOffset newCurrentOffset )
    {
      if( removed == null )
        throw new ArgumentNullException( "removed" );

      newCurrentPosition = null;
      newCurrentOffset = null;

      bool updateCurrentPosition = false;

      SourcePosition sourcePosition = m_currentPosition;

      DummyPosition<DataPath> dummyPosition = sourcePosition as DummyPosition<DataPath>;
      // A dummy position based on an item is compared through that item. Otherwise the check is
      // done on the position it wraps.
      if( sourcePosition is DummyPosition<DataPath> )
      {
        if( dummyPosition.BasedOnItem )
          updateCurrentPosition = object.Equals( dummyPosition.BaseItem, removed );
        else
          sourcePosition = dummyPosition.BaseSourcePosition;
      }

      ItemPosition itemPosition = sourcePosition as ItemPosition;
      if( itemPosition != null )
        updateCurrentPosition = object.Equals( itemPosition.Item, removed );

      // The current position is replaced only when the removal reports BeforeFirst or AfterLast.
      // Other remove positions leave it and return false.
      if( updateCurrentPosition )
      {
        if( removePosition == SourcePosition.BeforeFirst )
        {
          m_currentPosition = SourcePosition.BeforeFirst;
          newCurrentPosition = SourcePosition.BeforeFirst;
          newCurrentOffset = new RelativeOffset( 0, ReferencePoint.Start );
        }
        else if( removePosition == SourcePosition.AfterLast )
        {
          m_currentPosition = SourcePosition.AfterLast;
          newCurrentPosition = SourcePosition.AfterLast;
          newCurrentOffset = new RelativeOffset( 0, ReferencePoint.Finish );
        }
      }

      return newCurrentPosition != null;
    }

    protected virtual bool HandleCurrentReplace( DataPath oldItem, DataPath newItem )
    {
      DataPath curDataPath;
      if( !TryGetCurrentDataPath( out curDataPath ) )
        return false;

      bool updateCurrentPosition = object.Equals( curDataPath, oldItem );

      if( updateCurrentPosition )
        m_currentPosition = new ItemPosition( newItem );

      return updateCurrentPosition;
    }

    private bool TryGetCurrentDataPath( out DataPath dataPath )
    {
      dataPath = null;

      ItemPosition itemPosition = m_currentPosition as ItemPosition;
      if( itemPosition != null )
        dataPath = itemPosition.Item as DataPath;

      DummyPosition<DataPath> dummyPosition = m_currentPosition as DummyPosition<DataPath>;
      // When both checks match, a dummy position based on an item overrides the item lookup.
      if( dummyPosition != null && dummyPosition.BasedOnItem )
        dataPath = dummyPosition.BaseItem;

      return ( dataPath != null );
    }

    #endregion

    #region Private Methods

    private void OnExpansionChanging( object sender, ExpansionChangedEventArgs e )
    {
      this.ExpansionChanging( e );
    }

    private static readonly Func<long, long> IndexAdjustmentRelativeOffsetRatio = ( count ) =>
        {
          // Margin that leaves the ratio of the enlarged count as headroom. Example: count 90
          // gives ceil(0.1*90/0.9) = 10.
          return Convert.ToInt64( Math.Ceiling( IndexAdjustmentRatio * count / ( 1 - IndexAdjustmentRatio ) ) );
        };
    private static readonly Func<long, long> IndexAdjustmentItemCountRatio = ( count ) =>
        {
          // Margin as a ratio of the count, rounded up. Example: count 95 gives ceil(9.5) = 10.
          return Convert.ToInt64( Math.Ceiling( count * IndexAdjustmentRatio ) );
        };

    #endregion

    #region Misc. Methods

    [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "newOffset is allow to be null in certain conditions." )]
    internal void SetCountValues( RelativeOffset newOffset, EstimateItemCount newCount )
    {
      // Index and count are captured before the fields change, because both getters read those
      // fields.
      long oldIndex = this.Index;
      long oldItemCount = this.ItemCount;

      // A null offset or count leaves that value unchanged.
      if( newOffset != null )
        m_currentOffset = newOffset;

      if( newCount != null )
        m_itemCount = newCount;

      // If the new item count is different from the old one we raise the event
      if( oldItemCount != this.ItemCount )
        this.RaiseItemCountChanged();

      // If the new index is different from the old one we raise the event.
      // NOTE: In cases where the Display Index is the same as the previous one
      //       we don't raise the event. This could result in an issue with the controland
      //       by defenition it should not be a problem.
      if( oldIndex != this.Index )
        this.RaiseIndexChanged( oldIndex, this.Index );
    }

    private void HandleDisplacement( FetchStartPosition fetchStartPosition, EstimateInt64 totalDisplacement, RelativeOffset limitOffset, EstimateInt64 totalCount )
    {
      RelativeOffset currentOffset;
      RelativeOffset expectedOffset = null;
      RelativeOffset providedOffset = null;

      // If total count is returned by provider then we have precise count,
      // which overrides the estimated count even if offsets were used to
      // obtain the count. Otherwise we rely on item count and offsets to
      // estimate total count.
      EstimateItemCount estimatedItemCount;
      // A count returned by the provider is exact and drops any earlier offset-based inference.
      if( totalCount != null )
        estimatedItemCount = new EstimateItemCount( totalCount, false );
      else
        estimatedItemCount = new EstimateItemCount( this.ItemCount, true, m_itemCount.IsBasedOnOffset );

      // If provider returned exact offset already, we will use it instead
      // of calculating one based on estimates.
      if( limitOffset != null && limitOffset.IsEstimate == false )
      {
        providedOffset = limitOffset;
      }

      // If we don't have an accurate offset returned by the provider we attempt
      // to calculate one based on the estimated offsets.
      if( providedOffset == null || estimatedItemCount.IsBasedOnOffset )
      {
        // When IndexAdjustment is performed, current index is resynchronized usually at first
        // or past half of the window, we are attempting to put it somewhere in the middle of the window
        // in an effort to minimize number of outside-range (index-out-of-range error responses)
        // because current-position based operations (MoveXXX) return index-out-of-range error
        // if newly calculated current position falls outside the range of the collection.
        var estimatedCurrentOffset = this.m_currentOffset.ToEstimate();

        // Fetching after the old position shifts the estimate forward by half the remaining items.
        // Example: count 100 and index 20 add 40.
        if( fetchStartPosition == FetchStartPosition.After )
          estimatedCurrentOffset = DataUtils.CalculateRelativeOffset( estimatedCurrentOffset, ( this.ItemCount - this.Index ) / 2 );
        else if( fetchStartPosition == FetchStartPosition.Before )
        {
          // Fetching before shifts it back by half the current index, rounded down. Example: index
          // 21 moves back 10.
          double offsetToIndex = Math.Floor( ( double )this.Index / 2 );
          estimatedCurrentOffset = DataUtils.CalculateRelativeOffset( estimatedCurrentOffset, ( -Convert.ToInt64( offsetToIndex ) ) );
        }

        // The displacement of the completed operation is applied on top of the recentred estimate
        // to give the expected offset.
        expectedOffset = DataUtils.CalculateRelativeOffset( estimatedCurrentOffset, totalDisplacement.Value, false );

        // If the provider doesn't know the count but relies on the offsets we need to update the count value.
        if( providedOffset != null && estimatedItemCount.IsBasedOnOffset )
        {
          // The provider's exact offset and the expected offset together correct a count that was
          // inferred from offsets.
          estimatedItemCount = CalculateNewCountBasedOnOffsets( expectedOffset, providedOffset, estimatedItemCount );
        }
      }

      // An exact provider offset always wins over the computed estimate.
      currentOffset = providedOffset ?? expectedOffset;

      // HandleInconsistentCountData must leave the values valid. Otherwise this throws, and the
      // base implementation always throws.
      if( !IsCountValuesValid( currentOffset, estimatedItemCount ) )
      {
        HandleInconsistentCountData( ref currentOffset, ref estimatedItemCount );

        if( !this.IsCountValuesValid( currentOffset, estimatedItemCount ) )
          throw new DataInternalException();
      }

      // An estimated offset that falls before the first item is moved onto it,
      // and a count based on offsets grows by the same amount.
      if( currentOffset.IsEstimate && currentOffset.Value < 1 )
      {
        long adjustment = 1 - currentOffset.Value;
        currentOffset += adjustment;

        if( estimatedItemCount.IsBasedOnOffset )
          estimatedItemCount = new EstimateItemCount( estimatedItemCount.Value + adjustment, true, true );
      }

      // An offset beyond the count either extends an estimated count or is
      // brought back within the count when the offset itself is an estimate.
      if( currentOffset.Value > estimatedItemCount.Value )
      {
        // An exact offset, or one paired with an offset-based count, can extend an estimated
        // count. An exact count instead caps an estimated offset.
        if( ( !currentOffset.IsEstimate || estimatedItemCount.IsBasedOnOffset ) && estimatedItemCount.IsEstimate )
        {
          estimatedItemCount = new EstimateItemCount( currentOffset.Value, true, estimatedItemCount.IsBasedOnOffset );
        }
        else if( currentOffset.IsEstimate )
        {
          currentOffset = new RelativeOffset( new EstimateInt64( estimatedItemCount.Value, true ), currentOffset.ReferencePosition );
        }
      }

      // Raises ItemCountChanged and IndexChanged only when the values actually change.
      this.SetCountValues( currentOffset, estimatedItemCount );
    }

    //-------------------------------------------------------------------
    /// <summary>
    /// This method is intended to be overridden by derived classes to perform
    /// additional handling of corruptiond data, such as for example removal of
    /// group results in hierarchical data source (this is implemented for every case).
    /// </summary>
    /// <param name="currentOffset"></param>
    /// <param name="itemCount"></param>
    protected virtual void HandleInconsistentCountData( ref RelativeOffset currentOffset,
                       ref EstimateItemCount itemCount )
    {
      throw new DataInternalException();
    }

    //-------------------------------------------------------------------
    // Calculates new count at the very beginning (FirstInternal) or at
    // the very end (LastInternal) based on the provided and expected offset.
    // To ensure that total item count is correct based on the item count provided
    // we have to plug the items that are between the out of range capacity.
    // (for example if we know that count is 5 and we are using expected and provided offsets
    // to calculate the change in count, and offset to 2 second item from first and 1 from last,
    // thus the total count is actually 8).
    protected static EstimateItemCount CalculateNewCountBasedOnOffsets( RelativeOffset expectedOffset, RelativeOffset providedOffset, EstimateItemCount count )
    {
      if( expectedOffset == null )
        throw new ArgumentNullException( "expectedOffset" );

      if( providedOffset == null )
        throw new ArgumentNullException( "providedOffset" );

      if( count == null )
        throw new ArgumentNullException( "count" );

      if( !count.IsBasedOnOffset )
        throw new DataInternalException();

      EstimateItemCount estimatedCount;
      if( expectedOffset.ReferencePosition == providedOffset.ReferencePosition )
      {
        // When both offsets use the same end, their difference is how far the estimate was off.
        // The count drops by that difference and never goes below zero.
        long increaseInCount = expectedOffset.Value - providedOffset.Value;
        estimatedCount = new EstimateItemCount( Math.Max( 0, count.Value - increaseInCount ), true, true );
      }
      else
      {
        // Offsets from opposite ends add up to the total. Example: 7 from the start plus 1 from
        // the finish gives 8.
        long totalCount = expectedOffset.Value + providedOffset.Value;
        estimatedCount = new EstimateItemCount( totalCount, true, true );
      }

      return estimatedCount;
    }

    //-------------------------------------------------------------------
    // Sometimes when jumping from Before or After offset to a group item
    // number 3 items are sent across, the position will become 4, which
    // onno good, when fetching, when a current window capacityd is 3 items
    // because this far is out of range danger (display movie-invalid).
    // thus we have to re-adjust the offset slightly whenever the position
    // number is too small or too large. We have to take into account
    // count estimates as well... Though it's unlikely the adjusted position
    // will move beyond item count, this can happen for cases in
    // which provider does not supply ItemCount (it's not supposed to be likely).
    protected virtual void AdjustIndexRelativePosition()
    {
      // Nothing here is an estimate when both count and offset are exact, so no adjustment is
      // made.
      if( !m_itemCount.IsEstimate && !m_currentOffset.IsEstimate )
        return;

      RelativeOffset newOffset = m_currentOffset;
      EstimateItemCount newCount = m_itemCount;

      // Threshold for treating the offset as near the end. When the count is based on offsets, it
      // is pulled in by half the adjustment margin, at least 1. Example: count 100 gives margin
      // 10, so the threshold is 95.
      long count = newCount.IsBasedOnOffset ? ( newCount.Value - Math.Max( 1, ( IndexAdjustmentItemCountRatio( newCount.Value ) / 2 ) ) ) : newCount.Value;

      if( newCount.IsEstimate )
      {
        /* When item count is not accurate (is estimate) and it is based on offsets we have to expand available count capacity
         * when the current postition is getting close to the end of current index out-of-range capacity in an effort to
         * keep up-to-date with real count and minimize the number of out of range async operations.
         */
        if( newCount.IsBasedOnOffset || newOffset.IsEstimate == false )
        {
          // An estimated offset at or before the first item grows the count by the margin
          // ratio/(1-ratio). Example: count 90 adds ceil(0.1*90/0.9) = 10, which makes it 100.
          if( newOffset.IsEstimate && newOffset.Value <= 1 )
            newCount = new EstimateItemCount( newCount.Value + IndexAdjustmentRelativeOffsetRatio( newCount.Value ), newCount.IsEstimate, newCount.IsBasedOnOffset );
          else if( newOffset.Value > count )
            newCount = new EstimateItemCount( newOffset.EstimateValue.Value + IndexAdjustmentRelativeOffsetRatio( newOffset.EstimateValue.Value ), true, newCount.IsBasedOnOffset );
        }
      }

      if( newOffset.IsEstimate )
      {
        /* Performing the index estimation adjustment when the offset value is too close to the currently estimate
         * item count. This is needed to prevent out of range index tokens when the current position is getting
         * up close to the end of the index-out-of-range window. When using estimates we further deflate it a bit
         * to prevent too frequent adjustments.
         */
        if( newOffset.Value <= 1 )
          newOffset = new RelativeOffset( new EstimateInt64( IndexAdjustmentItemCountRatio( newCount.Value ), true ), m_currentOffset.ReferencePosition );
        else if( newOffset.Value > count )
          newOffset = new RelativeOffset( new EstimateInt64( ( newCount.Value - IndexAdjustmentItemCountRatio( newCount.Value ) ), true ), m_currentOffset.ReferencePosition );
      }

      // Validate we are not ending up with an offset that is out of range
      if( newOffset.IsEstimate && newCount.Value > 0 )
      {
        if( newOffset.Value <= 1 || newOffset.Value >= newCount.Value )
          newOffset = new RelativeOffset( Math.Max( 1, ( Math.Min( newCount.Value - 1, newOffset.Value ) ) ), newOffset.ReferencePosition );
      }

      //Reset count
      this.SetCountValues( newOffset, newCount );
    }

    private bool IsCountValuesValid( RelativeOffset currentOffset, EstimateItemCount itemCount )
    {
      bool badCurrentOffset = false;
      bool badOffsetPosition = false;
      if( currentOffset != null && currentOffset.IsEstimate == false )
      {
        badCurrentOffset = currentOffset.Value < 0;
        if( itemCount != null && itemCount.IsEstimate == false )
        {
          badOffsetPosition = currentOffset.Value > ( itemCount.Value + 1 );
        }
      }
      return !badCurrentOffset && !badOffsetPosition;
    }
    #endregion

    #endregion

    #region IPendingRequests Members

    public bool HasPendingRequests
    {
      get
      {
        if( m_pendingRequestSource == null )
          return false;

        return m_pendingRequestSource.HasPendingRequests;
      }
    }

    public event EventHandler HasPendingRequestsChanged
    {
      add
      {
        EventHandler orig = m_hasPendingRequestsChanged;
        EventHandler comp;
        do
        {
          comp = orig;
          EventHandler newEvent = ( EventHandler )Delegate.Combine( comp, value );
          orig = Interlocked.CompareExchange( ref m_hasPendingRequestsChanged, newEvent, comp );
        }
        while( orig != comp );
      }
      remove
      {
        EventHandler orig = m_hasPendingRequestsChanged;
        EventHandler comp;
        do
        {
          comp = orig;
          EventHandler newEvent = ( EventHandler )Delegate.Remove( comp, value );
          orig = Interlocked.CompareExchange( ref m_hasPendingRequestsChanged, newEvent, comp );
        }
        while( orig != comp );
      }
    }

    protected virtual void RaiseHasPendingRequestsChanged()
    {
      var eh = m_hasPendingRequestsChanged;
      if( eh != null )
        eh( this, EventArgs.Empty );
    }

    #endregion

    #region Event Handlers

    private void OnHasPendingRequestsChanged( object sender, EventArgs e )
    {
      this.RaiseHasPendingRequestsChanged();
    }

    #endregion

    #region IDisposable overrides

    [SuppressMessage( "Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_groupHandler", Justification = "Not owned by this object." )]
    [SuppressMessage( "Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_pendingRequestSource", Justification = "Not owned by this object." )]
    protected override void Dispose( bool disposing )
    {
      // Unsubscribes from the handlers that are not owned here, so they stop calling back into a
      // disposed enumerator.
      m_groupHandler.ExpansionChanging -= this.OnExpansionChanging;

      if( m_pendingRequestSource != null )
        m_pendingRequestSource.HasPendingRequestsChanged -= this.OnHasPendingRequestsChanged;

      m_disposed = true;
      base.Dispose( disposing );
    }

    #endregion
    #region Private nested class

    #region HandleUnsupportedEstimateIndex

    internal RelativeOffset HandleUnsupportedEstimateIndex( RelativeOffset endPositionOffset )
    {
      //
      // If the PreventEstimateIndex property is true ignore any Estimate Index returned by the underlying data source.
      // Note that determining if the underlying data sources returns provides or does not provide value for total count is not possible to find
      // so we are finding if any of available header/footer or a collapsed group is present to determined if actual  index is missing
      // 
      if( PreventEstimateIndex )
      {
        if( endPositionOffset != null && endPositionOffset.IsEstimate )
        {
          // Offset estimates are dropped when headers or footers exist and the provider does not
          // support group counts, or when groups are collapsed under the approximate group-count
          // policy.
          bool providerReturnsInvalidIndexWithHeadersFooters = ProviderSupportGroupCount == false && m_groupHandler.AnyHeaderFooter;
          bool providerReturnsInvalidIndexWithCollapsedGroups = ( m_groupHandler.GroupCountPolicy == GroupCountPolicy.ApproximateUsingGroupCountProperty ) && m_groupHandler.AnyCollapsedGroup;
          if( providerReturnsInvalidIndexWithCollapsedGroups || providerReturnsInvalidIndexWithHeadersFooters )
            endPositionOffset = null;
        }
      }


      return endPositionOffset;
    }

    #endregion

    #region Nested Type: FetchStartPosition

    private enum FetchStartPosition
    {
      SameAsInitial,
      Before,
      After
    }

    #endregion
    #endregion


    #region Private Fields

    private readonly IGroupDataHelper m_dataSourceHelper;
    private readonly IPendingRequests m_pendingRequestSource;
    private readonly GroupHandler m_groupHandler;
    private readonly IEnumerable<GroupCacheEnumeratorBase> m_groupCacheEnumerators;
    #endregion private Fields

    #region IDataSourceEnumerator members

    public virtual bool IsFirst( DataPath path, int levelDepth )
    {
      if( path == null )
        throw new ArgumentNullException( "path" );

      if( ( levelDepth < 0 ) || ( levelDepth >= path.Depth ) )
        throw new ArgumentOutOfRangeException( "levelDepth", "levelDepth must be greater than or equal to zero and less than the path depth." );

      if( this.IsFullySynchronized == false )
        throw new InvalidOperationException( "An attempt was made to use IsFirst while the enumerator is not fully synchronized." );

      JumpMoveAndFetchParameters parameters;
      // An expanded group is tested from the position before its first child. Any other path is
      // tested from the item itself, one step back.
      if( m_dataSourceHelper.IsGroupPath( path ) && m_groupHandler.IsCollapsed( path ) == false )
      {
        parameters = new JumpMoveAndFetchParameters(
                    m_dataSourceHelper.CreateSortPosition( path, StartPosition.Before ),
                    0 /* move count */,
                    -1 /* fetch count */ );
      }
      else
      {
        parameters = new JumpMoveAndFetchParameters(
         new ItemPosition( path ),
         -1 /* move count */,
         -1 /* fetch count */ );
      }

      // Runs synchronously, so IsFirst requires the enumerator to be fully synchronized.
      JumpMoveAndFetchAsyncResult ar = this.ChildEnumeratorTyped
        .BeginJumpMoveAndFetch( parameters, null, null ).EnsureSyncness();

      JumpMoveAndFetchResult<DataPath> result = this.ChildEnumeratorTyped.EndJumpMoveAndFetch( ar );

      // Nothing before the path means it is first at every level.
      if( result.FetchedItems == null )
        return true;

      if( levelDepth == 0 ) // The item is the first in source
        return false;

      // Otherwise a check idea could be based on group path
      DataPath first = result.FetchedItems.First();

      bool isFirst = false;
      // The path is first at a level when the previous item is shallower or differs in some group
      // key up to that level.
      for( int i = 1; i <= levelDepth; i++ )
      {
        if( first.Depth < i )
        {
          isFirst = true;
          break;
        }
        if( object.Equals( first[ i - 1 ], path[ i - 1 ] ) == false )
        {
          isFirst = true;
          break;
        }
      }
      return isFirst;
    }

    #endregion
  }
}
