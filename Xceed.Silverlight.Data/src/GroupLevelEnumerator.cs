/*
 * Presents a child enumerator of item paths as a grouped list. Group header and footer rows are
 * inserted around items, and each collapsed group shows as a single group row. A jump, move and
 * fetch runs as a chain of dependent async calls: it walks the child's rows one by one, closes the
 * groups the walk leaves, opens the groups it enters, and gathers rows in a GroupAsyncResult until
 * the request is filled. CompleteOperation then turns the child's end offset and total into
 * grouped-row numbers using header, footer, sub-group and collapsed-group counts, cached per
 * group. Child change notifications are rewritten the same way and keep those caches in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Markup;
using System.Collections.ObjectModel;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Sits between the grouped consumer and a child enumerator of plain item paths. When
  /// AddOrRemoveItems is false for the group context, grouped rows map one to one to child rows, so
  /// every fetch goes straight to the base conversion. Otherwise the fetch and count methods below
  /// add and remove rows around the child's results.
  /// </summary>
  internal sealed class GroupLevelEnumerator:
    ConversionEnumerator<DataPath, DataPath>, IGroupEnumerator
  {
    #region Private Classes
    /// <summary>
    /// Gathers the rows of one core call across all of its chained steps. Every step appends its
    /// SimpleFetchResult through AddFetchResult in the order rows are emitted. RemainingFetchCount,
    /// read between steps, decides whether another header, footer or child fetch is needed.
    /// </summary>
    private class GroupAsyncResult: JumpMoveAndFetchAsyncResult
    {
      #region Constructors
      internal GroupAsyncResult(
        Guid callId, AsyncCallback asyncCallback, object asyncState, JumpMoveAndFetchParameters parameters )
        : base( callId, asyncCallback, asyncState, parameters )
      {
        // Starts with no rows and an exact extent of zero, so the extent stays exact until a step
        // reports no inline count or an estimated one.
        CumulativeFetch = new List<DataPath>();
        CumulativeFetchExtent = 0;
      }

      #endregion Constructors

      #region Properties

      /// <summary>
      /// For example, 3 rows gathered while fetching backward give -3, which CompleteOperation
      /// subtracts from the signed extent.
      /// </summary>
      public long CumulativeFetchCount
      {
        get
        {
          // Multiplying by the fetch unit keeps the sign of the fetch direction, so this matches
          // ExpectedFetchCount, which is negative when fetching backward.
          return CumulativeFetch.Count * this.GetFetchUnit();
        }
      }

      /// <summary>
      /// Signed number of rows the steps covered in the fetch direction, read from each step's
      /// inline count. It can exceed the rows kept, because a collapsed row or an item is counted
      /// as one even when the request had no room left for it. CompleteOperation uses the
      /// difference to tell how many rows lie past the end.
      /// </summary>
      public EstimateInt64 CumulativeFetchExtent
      {
        get;
        private set;
      }

      public List<DataPath> CumulativeFetch
      {
        get;
        private set;
      }

      /// <summary>
      /// For example, an expected count of -5 with 2 rows gathered backward gives -5 - (2 * -1) =
      /// -3. Callers pass Math.Abs of this value as the room left for the next step.
      /// </summary>
      public int RemainingFetchCount
      {
        get
        {
          // Reaches zero once as many rows as requested were gathered, in either direction.
          return ExpectedFetchCount - CumulativeFetch.Count * this.GetFetchUnit();
        }
      }

      #endregion Properties

			#region Methods

			/// <summary>
			/// Merges one step's rows and inline count into the running totals. The overflow check
			/// runs after the rows are appended, so when it throws they are already in
			/// CumulativeFetch.
			/// </summary>
			public void AddFetchResult( SimpleFetchResult fetchResult )
			{
				CumulativeFetch.AddRange( fetchResult.FetchedItems );
				// Collecting more rows than requested means a step added rows twice, which is
				// treated as an internal error.
				if( CumulativeFetch.Count > Math.Abs( ExpectedFetchCount ) )
				{
					throw new DataInternalException();
				}

				if( fetchResult.InlineCount != null )
				{
					// For example, an extent of -2 and an inline count of 3 while fetching
					// backward give -2 + 3 * -1 = -5, flagged as an estimate if either side was
					// one.
					CumulativeFetchExtent = new EstimateInt64( CumulativeFetchExtent.Value +
						( fetchResult.InlineCount.Value * this.GetFetchUnit() ),
						CumulativeFetchExtent.IsEstimate || fetchResult.InlineCount.IsEstimate );
				}
				else
				{
					// Any step without an inline count makes the cumulative extent only an
					// estimate.
					CumulativeFetchExtent = CumulativeFetchExtent.ToEstimate();
				}
			}

			#endregion Methods
		}

    /// <summary>
    /// Cursor over one block returned by the child. The constructor moves to the first fetched
    /// item, so HasCurrent is false at once when the block has no items or a null item list.
    /// Callers branch on HasCurrent before reading Current.
    /// </summary>
    private class ChildResultEnumerator
    {
      #region Fields

      private JumpMoveAndFetchResult<DataPath> m_childResult;
      private IEnumerator<DataPath> m_childEnumerator;

      #endregion Fields

      #region Constructors

      internal ChildResultEnumerator( JumpMoveAndFetchResult<DataPath> childResult )
      {
        if( childResult == null )
          throw new ArgumentNullException( "childResult" );

        m_childResult = childResult;
        if( m_childResult.FetchedItems != null )
        {
          m_childEnumerator = m_childResult.FetchedItems.GetEnumerator();
          HasCurrent = m_childEnumerator.MoveNext();
        }
        else
        {
          m_childEnumerator = null;
          HasCurrent = false;
        }
      }

      #endregion Constructors

      #region Properties

      public JumpMoveAndFetchResult<DataPath> ChildResult
      {
        get
        {
          return m_childResult;
        }
      }

      public bool HasCurrent
      {
        get;
        private set;
      }

      public DataPath Current
      {
        get
        {
          if( !HasCurrent )
            return null;

          return m_childEnumerator.Current;
        }
      }

      /// <summary>
      /// Offset of the current row, derived from the block's end offset. The current item's index
      /// is found by scanning the block from its start and stopping at the first item equal to
      /// Current. With no current item the end offset itself is returned; with no end offset, the
      /// result is null.
      /// </summary>
      public RelativeOffset CurrentItemPositionOffset
      {
        get
        {
          if( m_childResult == null || m_childResult.EndPositionOffset == null )
            return null;

          if( !HasCurrent )
            return m_childResult.EndPositionOffset;

          int index = -1;

          foreach( DataPath item in m_childResult.FetchedItems )
          {
            index++;

            if( item.Equals( this.Current ) )
              break;
          }

          // Counts items after the current one in the fetched block; an unsuccessful fetch ended
          // one step past the last item, hence the extra one.
          int itemsAfter = m_childResult.FetchedItems.Count - 1 - index;

          // For example, 5 items with the current one at index 1 leave 3 items after it; if the
          // fetch reported failure, that becomes 4.
          if( !m_childResult.Result )
            itemsAfter++;

          // The offset is stepped back by those items, in the fetch direction; e.g. 3 items left
          // with a fetch unit of 1 subtracts 3.
          return DataUtils.CalculateRelativeOffset(
            m_childResult.EndPositionOffset,
            -( itemsAfter * m_childResult.GetFetchUnit() ) );
        }
      }

      #endregion Properties

      #region Methods

      /// <summary>
      /// Advances within the block only. Once the block is used up, HasCurrent stays false and the
      /// child enumerator is not touched again; callers read this as the signal to fetch the next
      /// block or to complete.
      /// </summary>
      public bool MoveNext()
      {
        if( HasCurrent )
          HasCurrent = m_childEnumerator.MoveNext();

        return HasCurrent;
      }

      #endregion Methods
    }

    /// <summary>
    /// A list of rows plus an inline count of how many rows the step covered. FetchedItems is a
    /// read-only wrapper over the same list, so rows added later through Add show up in it. This
    /// lets dependent calls share one instance as an accumulator.
    /// </summary>
    private class SimpleFetchResult
    {
      #region Fields

			private List<DataPath> m_result;
      private ReadOnlyCollection<DataPath> m_resultReadOnly;
      private EstimateInt64 m_count;

      #endregion Fields

      #region Constructors

      /// <summary>
      /// Empty accumulator with an exact count of zero. BeginGetCurrentItemHeadersAndContent and
      /// BeginGetPreviousItemFooters fill it through Add.
      /// </summary>
      internal SimpleFetchResult()
      {
				m_result = new List<DataPath>(); 
        m_resultReadOnly = new ReadOnlyCollection<DataPath>( m_result );
        m_count = 0;
      }

      public SimpleFetchResult( IEnumerable<DataPath> items, EstimateInt64 count )
      {
        if( items == null )
          throw new ArgumentNullException( "items" );

        // ToList runs the sequence once here, so a lazy argument such as a Take over fetched items
        // is fixed at construction time.
        m_result = items.ToList();
        m_resultReadOnly = new ReadOnlyCollection<DataPath>( m_result );
        m_count = count;
      }

      #endregion Constructors

      #region Properties

      public ICollection<DataPath> FetchedItems
      {
        get
        {
          return m_resultReadOnly;
        }
      }

      public EstimateInt64 InlineCount
      {
        get
        {
          return m_count;
        }
      }

      private static readonly ICollection<DataPath> EmptyCollection = new ReadOnlyCollection<DataPath>( new List<DataPath>() );

      #endregion Properties

      #region Methods

      /// <summary>
      /// Appends another result's rows and count to this one, reading the other instance's private
      /// fields directly.
      /// </summary>
      public void Add( SimpleFetchResult otherResult )
      {
        Add( otherResult.m_result, otherResult.m_count );
      }

      public void Add( IEnumerable<DataPath> items, EstimateInt64 count )
      {
        if( items == null )
          throw new ArgumentNullException( "items" );

        m_result.AddRange( items );

        // Count rules: a null accumulated count takes the incoming count as an estimate. A null
        // incoming count turns the accumulated count into an estimate. Two known counts add up,
        // for example 2 plus 1 gives 3, flagged as an estimate if either one was.
        if( m_count == null )
        {
          m_count = count.ToEstimate();
				}
				else
				{
					if( count == null )
					{
						m_count = m_count.ToEstimate();
					}
					else
					{
						m_count += count;
					}
				}
      }

      #endregion Methods
    }

		/// <summary>
		/// Working values for one BeginResolveCountValues call, stored as its call context and
		/// filled by its dependent calls. Filtered values cover only the rows on the reference side
		/// of the end position; Unfiltered values cover the whole list. EndResolveCountValues reads
		/// them to rebuild the offset and the total.
		/// </summary>
		private class ResolveCountData
		{
			public IList<EstimateInt64> DefaultHeadersCounts;
			public IList<EstimateInt64> DefaultFootersCounts;
			public EstimateInt64 UnfilteredCollapsedGroupCount;
			public EstimateInt64 FilteredCollapsedGroupCount;
			public IList<EstimateInt64> UnfilteredGroupCounts;
			public IList<EstimateInt64> FilteredGroupCounts;

			/// <summary>
			/// Whether the end item's own group is counted with the rows before the end. It is set
			/// from the fetch direction and the offset's reference point.
			/// </summary>
			public bool FilteredCollapsedGroupCountIncludeEndPosition;
			/// <summary>
			/// Collapsed depth of the end item as reported by the group collections; zero when no
			/// enclosing group is collapsed.
			/// </summary>
			public int EndPositionItemCollapsedDepth;

			public RelativeOffset EndPositionOffset;
			public EstimateInt64 TotalCount;
			public DataSourceGroupContext Context;
		}


    #endregion Private Classes

    #region Fields

    /// <summary>
    /// One id per Begin/End pair. Each End method validates its id before reading the result, so a
    /// result started by one Begin cannot be ended by another End.
    /// </summary>
    private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
    private static readonly Guid JumpMoveAndFetchCoreCallId = DataUtils.CreateCallId();
    private static readonly Guid GetCurrentItemHeadersAndContentCallId = DataUtils.CreateCallId();
    private static readonly Guid GetPreviousItemFootersCallId = DataUtils.CreateCallId();
    private static readonly Guid GetHeadersFootersForItemsCallId = DataUtils.CreateCallId();
    private static readonly Guid CountCallId = DataUtils.CreateCallId();
    private static readonly Guid ResolveCountCallId = DataUtils.CreateCallId();
    private static readonly Guid SubCountCallId = DataUtils.CreateCallId();
    private static readonly Guid SubGroupCountsCallId = DataUtils.CreateCallId();
    private static readonly Guid RangeCountCallId = DataUtils.CreateCallId();
    private static readonly Guid HeadersFootersCountCallId = DataUtils.CreateCallId();

    /// <summary>
    /// Converts paths between child and grouped form, compares paths, builds sort positions for
    /// groups and reads grouped member values from paths.
    /// </summary>
    private readonly IContextualGroupDataHelper m_groupHelper;
    /// <summary>
    /// Item count per group path, written only under the Cache and CacheAsEstimates policies. Adds
    /// and removes adjust entries by one, and a reset clears them.
    /// </summary>
    private Dictionary<DataPath, EstimateInt64> m_subCountCache = new Dictionary<DataPath, EstimateInt64>();
    /// <summary>
    /// Sub-group counts per depth for each group path. Entries touched by a change are dropped
    /// instead of adjusted, and a reset clears them.
    /// </summary>
    private Dictionary<DataPath, IList<EstimateInt64>> m_subGroupCountsCache = new Dictionary<DataPath, IList<EstimateInt64>>();
    /// <summary>
    /// Set by Dispose. Each async callback checks it and ends its chain with a null result, so no
    /// work continues on a disposed enumerator.
    /// </summary>
    private bool m_disposed;

    #endregion Fields

    #region Constructors

    internal GroupLevelEnumerator( IAsyncEnumerator<DataPath> childEnumerator, IContextualGroupDataHelper groupHelper )
      : base( childEnumerator )
    {
      if( groupHelper == null )
        throw new ArgumentNullException( "groupHelper" );

      m_groupHelper = groupHelper;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Optional lookup for an item's path before a change. When it is set, ReCreateOldPath tries it
    /// before rebuilding the path from changed property values.
    /// </summary>
    internal Func<DataSourceContext, DataPath, DataPath> CachedPathProvider
    {
      get;
      set;
    }

		#endregion Properties

		#region Methods

		#region Jump, Move and Fetch Methods

		/// <summary>
		/// Chooses one of three routes: a plain base fetch when grouping adds or hides no rows, a
		/// two-phase move then fetch, or a single core call. For example, a move of 3 forward with
		/// a fetch of 5 backward has move unit 1 and fetch unit -1, so the two-phase route runs. A
		/// move of 3 and a fetch of 5, both forward, take the single call.
		/// </summary>
		public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch(
			JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      JumpMoveAndFetchAsyncResult asyncResult = new JumpMoveAndFetchAsyncResult(
        JumpMoveAndFetchCallId, userCallback, asyncState, parameters );
      DataSourceContext context = parameters.Context;

      // Without collapsed groups, headers or footers, each grouped row is a child row, so the base
      // conversion gives the full answer.
      if( !AddOrRemoveItems( context.GroupContext ) )
      {
				// The base fetch runs alone, and its converted result is handed back as the
				// answer.
				asyncResult.Start(
					( cb, st ) => BaseBeginJumpMoveAndFetch( parameters, cb, st ),
					( par, iar ) => new DependentCallResult( BaseEndJumpMoveAndFetch( ( JumpMoveAndFetchAsyncResult )iar ) ) );
      }
      else
      {
        // A move in another direction than the fetch, or a move with no fetch, is done first on
        // its own so headers and hidden rows are skipped correctly before fetching.
        if( ( parameters.ExpectedMoveCount != 0 ) &&
					( ( parameters.ExpectedFetchCount == 0 ) || ( parameters.GetMoveUnit() != parameters.GetFetchUnit() ) ) )
        {
          // The move phase fetches a single row in the move direction so the landing row can serve
          // as the start of the fetch phase.
          JumpMoveAndFetchParameters moveParameters = parameters.CreateWithNewFetchCount( parameters.GetMoveUnit() );
					// TwoWayMoveCallback ends the move phase and chains the fetch phase into this
					// same async result.
					asyncResult.Start(
						( cb, st ) => BeginJumpMoveAndFetchCore( moveParameters, cb, st ),
						this.TwoWayMoveCallback );
        }
        else
        {
					asyncResult.Start( ( cb, st ) => BeginJumpMoveAndFetchCore( parameters, cb, st ),
						( par, iar ) => new DependentCallResult( EndJumpMoveAndFetchCore( ( JumpMoveAndFetchAsyncResult )iar ) ) );
        }
      }

      return asyncResult;
    }

    /// <summary>
    /// Validates the call id. The result is null when the enumerator was disposed before the chain
    /// finished.
    /// </summary>
    public override JumpMoveAndFetchResult<DataPath> EndJumpMoveAndFetch(
      JumpMoveAndFetchAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( JumpMoveAndFetchCallId );

      return asyncResult.GetCallResult<JumpMoveAndFetchResult<DataPath>>();
    }

    /// <summary>
    /// Ends the move phase of a two-phase call. Returning a DependentCallResult with a next call
    /// keeps the chain inside the same outer async result, so the user callback fires only after
    /// the fetch phase.
    /// </summary>
    private DependentCallResult TwoWayMoveCallback( AsyncResult parentAsyncResult, IAsyncResult asyncResult )
    {
      JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult =
        ( JumpMoveAndFetchAsyncResult )parentAsyncResult;

      JumpMoveAndFetchParameters callParams = jumpMoveAndFetchAsyncResult.GetParameters();

      JumpMoveAndFetchResult<DataPath> callResult = this.EndJumpMoveAndFetchCore(
        ( JumpMoveAndFetchAsyncResult )asyncResult );

      if( m_disposed || callResult == null )
        return new DependentCallResult( null );

      // A failed move returns at once; its end position already tells where the move stopped.
      if( !callResult.Result )
      {
        return new DependentCallResult( new JumpMoveAndFetchResult<DataPath>(
          jumpMoveAndFetchAsyncResult,
					callResult.ActualMoveCount,
          callResult.FetchedItems,
          callResult.Result,
          callResult.EndPositionObject,
					callResult.EndPositionOffset,
          callResult.TotalCount ) );
      }

      // A move with no fetch ends after the move phase, and the single row it fetched is dropped.
      if( callParams.ExpectedFetchCount == 0 )
      {
        return new DependentCallResult( new JumpMoveAndFetchResult<DataPath>(
					jumpMoveAndFetchAsyncResult,
					callResult.ActualMoveCount,
					new DataPath[ 0 ],
					callResult.Result,
					callResult.EndPositionObject,
					callResult.EndPositionOffset,
					callResult.TotalCount ) );
      }

      // The fetch phase starts on the row the move landed on, with no further move.
      JumpMoveAndFetchParameters fetchParameters = new JumpMoveAndFetchParameters(
				callResult.EndPositionObject,
        0,
        callParams.ExpectedFetchCount,
				false,
        callParams.Context );

			// The fetch phase keeps the original signed fetch count, which may run opposite to the
			// move, and is chained into the same outer result.
			return new DependentCallResult( null,
				( cb, st ) => BeginJumpMoveAndFetchCore( fetchParameters, cb, st ),
				TwoWayFetchCallback );
    }

    /// <summary>
    /// Ends the fetch phase. Rows, result, end position, offset and total come from this phase;
    /// only the move count refers to the first phase.
    /// </summary>
    private DependentCallResult TwoWayFetchCallback( AsyncResult parentAsyncResult, IAsyncResult asyncResult )
    {
      JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult =
        ( JumpMoveAndFetchAsyncResult )parentAsyncResult;

      JumpMoveAndFetchResult<DataPath> callResult = this.EndJumpMoveAndFetchCore(
        ( JumpMoveAndFetchAsyncResult )asyncResult );

      if( m_disposed || callResult == null )
        return new DependentCallResult( null );

      // The move phase succeeded, so the requested move count is reported as done.
      return new DependentCallResult( new JumpMoveAndFetchResult<DataPath>(
        jumpMoveAndFetchAsyncResult,
        jumpMoveAndFetchAsyncResult.ExpectedMoveCount,
        callResult.FetchedItems,
        callResult.Result,
        callResult.EndPositionObject,
				callResult.EndPositionOffset,
        callResult.TotalCount ) );
    }

    /// <summary>
    /// Runs one grouped fetch. OptimizeParameters first swaps a start on a group row, a header or a
    /// collapsed group for a sort position the child understands. InitialFetchCallback then walks
    /// the child's rows and inserts grouping rows until the request is filled.
    /// </summary>
    private JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetchCore(
      JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      GroupAsyncResult asyncResult = new GroupAsyncResult(
        JumpMoveAndFetchCoreCallId, userCallback, asyncState, parameters );

      JumpMoveAndFetchParameters newParameters = OptimizeParameters( parameters );

			asyncResult.Start(
				( cb, st ) => BaseBeginJumpMoveAndFetch( newParameters, cb, st ),
				this.InitialFetchCallback );

      return asyncResult;
    }

    /// <summary>
    /// Validates the core call id and returns the JumpMoveAndFetchResult built by
    /// CompleteOperation, or null after disposal.
    /// </summary>
    private JumpMoveAndFetchResult<DataPath> EndJumpMoveAndFetchCore(
      JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult )
    {
      jumpMoveAndFetchAsyncResult.ValidateCallEnd( JumpMoveAndFetchCoreCallId );

      return jumpMoveAndFetchAsyncResult.GetCallResult<JumpMoveAndFetchResult<DataPath>>();
    }

    /// <summary>
    /// Named wrappers around the inherited fetch, so the async delegates below can start and end it
    /// like any other call.
    /// </summary>
    private JumpMoveAndFetchAsyncResult BaseBeginJumpMoveAndFetch(
      JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      return base.BeginJumpMoveAndFetch( parameters, userCallback, asyncState );
    }

    private JumpMoveAndFetchResult<DataPath> BaseEndJumpMoveAndFetch( IAsyncResult childAr )
    {
      return base.EndJumpMoveAndFetch( ( JumpMoveAndFetchAsyncResult )childAr );
    }

    /// <summary>
    /// Public entry to the inherited fetch that skips all grouping logic. Rows come back as the
    /// base class converts them, with no headers, footers or collapsing.
    /// </summary>
    public IAsyncResult BeginGetBaseItems(
      JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      return base.BeginJumpMoveAndFetch( parameters, userCallback, asyncState );
    }

    public JumpMoveAndFetchResult<DataPath> EndGetBaseItems(
      JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult )
    {
      return base.EndJumpMoveAndFetch( jumpMoveAndFetchAsyncResult );
    }

    /// <summary>
    /// First step of a core call. It picks previousPath, the row that tells which group headers
    /// already lie behind the start, then starts the per-row chain. A null previousPath means the
    /// first row gets no headers at all, because headers are fetched only when a previous level
    /// exists. An empty path instead makes every level new.
    /// </summary>
    private DependentCallResult InitialFetchCallback( AsyncResult parentAsyncResult, IAsyncResult asyncResult )
    {
      GroupAsyncResult groupAsyncResult = ( GroupAsyncResult )parentAsyncResult;

      JumpMoveAndFetchResult<DataPath> callResult = this.BaseEndJumpMoveAndFetch(
        ( JumpMoveAndFetchAsyncResult )asyncResult );

      if( m_disposed || callResult == null )
        return new DependentCallResult( null );

      ChildResultEnumerator childResult = new ChildResultEnumerator( callResult );

      // An empty first block completes at once with no rows, and the end position then comes from
      // the child.
      if( !childResult.HasCurrent )
        return CompleteOperation( groupAsyncResult, childResult );

      DataSourceContext context = groupAsyncResult.Context;
      DataPath previousPath = null;

      DataPath startingPath;
      DataPath completeHeaderPath;
      StartPosition? startPosition;
      // Returns three things: the header or footer row the start sits on (kept only when there is
      // no move), the group or item path behind the start, and the side of that group.
      ExtractFetchSourcePath( groupAsyncResult.GetParameters(), out completeHeaderPath, out startingPath, out startPosition );

      if( completeHeaderPath != null )
      {
        // Prefix of the start path ending at its header or footer item; for example [A, header, x]
        // gives [A, header]. Its parent is the group that owns the block.
        DataPath headerPath = GetHeaderPath( completeHeaderPath );
        HeaderFooterDataItem headerItem = ( HeaderFooterDataItem )headerPath.LastChild;

        previousPath = completeHeaderPath;

        // A start inside a header and fetching forward, or inside a footer and fetching backward,
        // continues through the rest of that header or footer block first.
        if( ( groupAsyncResult.ExpectedFetchCount < 0 ) == headerItem.IsHeader )
        {
          DataPath groupPath = headerPath.ParentPath;
          DataPath currentItem = childResult.Current;

          // Only when the child's first row lies in the same group; otherwise the group was empty
          // after filtering.
          if( groupPath.IsAncestorOf( currentItem ) )
          {
						// previousPath is the header or footer row itself, so the fetch resumes
						// from that row. HeadersStartPositionFetchCallback then fetches the
						// group's child rows.
						return new DependentCallResult( null,
							( cb, st ) => this.BeginGetHeadersFootersForItem(
								cb, st, context, previousPath, Math.Abs( groupAsyncResult.ExpectedFetchCount ), groupAsyncResult.GetFetchUnit(), headerItem.IsHeader ),
							( par, iar ) => this.HeadersStartPositionFetchCallback( par, iar, headerPath ) );
          }
        }
      }
      else if( ( groupAsyncResult.ExpectedMoveCount == 0 ) && ( startingPath != null ) )
      {
        // A position between groups starts from the group itself, so its headers are not emitted
        // twice.
        previousPath = startPosition.HasValue ? startingPath.ParentPath : startingPath;
      }
      else if( ( Math.Abs( groupAsyncResult.ExpectedMoveCount ) == 1 ) && ( groupAsyncResult.SourcePosition.IsOutOfBound ) )
      {
        // Moving one step from outside the list starts from an empty path, so every level counts
        // as new and its headers are emitted.
        previousPath = new DataPath( new DataItem[ 0 ] );
      }

			// Main path: headers, a collapsed row or content for the first child row, with
			// previousPath deciding which group headers are already behind. Its callback then
			// alternates between footers of the previous row and headers and content of the
			// current row.
			return new DependentCallResult( null,
				( cb, st ) => this.BeginGetCurrentItemHeadersAndContent(
					cb, st, context, 1, previousPath, childResult.Current, Math.Abs( groupAsyncResult.ExpectedFetchCount ), groupAsyncResult.GetFetchUnit() ),
				( par, iar ) => this.CurrentItemHeadersAndContentFetchCallback( par, iar, childResult ) );
    }

    /// <summary>
    /// Handles each further block from the child. The footer step runs first even when the block is
    /// empty: currentItem is then null, every group of previousPath differs, and all of them are
    /// closed before completing.
    /// </summary>
    private DependentCallResult SubsequentFetchCallback(
      AsyncResult parentAsyncResult, IAsyncResult asyncResult, DataPath previousPath )
    {
      GroupAsyncResult groupAsyncResult = ( GroupAsyncResult )parentAsyncResult;

      JumpMoveAndFetchResult<DataPath> callResult = this.BaseEndJumpMoveAndFetch(
        ( JumpMoveAndFetchAsyncResult )asyncResult );

      if( m_disposed || callResult == null )
        return new DependentCallResult( null );

      ChildResultEnumerator childResult = new ChildResultEnumerator( callResult );

			return new DependentCallResult( null,
				( cb, st ) => this.BeginGetPreviousItemFooters(
					cb, st, groupAsyncResult.Context, 1, previousPath, childResult.Current,
					Math.Abs( groupAsyncResult.RemainingFetchCount ), groupAsyncResult.GetFetchUnit() ),
				( par, iar ) => this.PreviousItemFootersCallback( par, iar, previousPath, childResult ) );
    }

    /// <summary>
    /// Follows a start inside a header or footer block. After the rest of that block is added,
    /// child rows are fetched from the group's sort position, with side After when fetching forward
    /// and Before when backward. groupPath is passed as previousPath so the group's own headers are
    /// not emitted again.
    /// </summary>
    private DependentCallResult HeadersStartPositionFetchCallback(
      AsyncResult parentAsyncResult, IAsyncResult asyncResult, DataPath completeHeaderPath )
    {
      GroupAsyncResult groupAsyncResult = ( GroupAsyncResult )parentAsyncResult;

      SimpleFetchResult headersFootersForItemResult = this.EndGetHeadersFootersForItem( asyncResult );

      if( m_disposed || headersFootersForItemResult == null )
        return new DependentCallResult( null );

      groupAsyncResult.AddFetchResult( headersFootersForItemResult );

      DataPath groupPath = completeHeaderPath.ParentPath;
      StartPosition start =
        ( ( groupAsyncResult.GetFetchUnit() > 0 ) ? StartPosition.After : StartPosition.Before );

      int remainingFetchCount = groupAsyncResult.RemainingFetchCount;
      // The header block alone filled the request; one more row is still asked for so the end
      // position and totals can be resolved.
      if( remainingFetchCount == 0 )
      {
        remainingFetchCount = groupAsyncResult.GetFetchUnit();
      }

      DataSourceContext context = groupAsyncResult.Context;

      JumpMoveAndFetchParameters newFetch = new JumpMoveAndFetchParameters(
        ( SourcePosition )m_groupHelper.CreateSortPosition( context, groupPath, start ),
        0,
				remainingFetchCount,
				false,
        context );

			return new DependentCallResult( null,
				( cb, st ) => this.BaseBeginJumpMoveAndFetch( newFetch, cb, st ),
				( par, iar ) => this.SubsequentFetchCallback( par, iar, groupPath ) );
    }

    /// <summary>
    /// After the previous row's groups are closed, completes if the block holds no row, or else
    /// emits headers and content for the current row. If footers filled the request,
    /// RemainingFetchCount is zero, so the current row is only counted and not returned, which
    /// keeps the extent right.
    /// </summary>
    private DependentCallResult PreviousItemFootersCallback(
      AsyncResult parentAsyncResult, IAsyncResult asyncResult, DataPath previousItem, ChildResultEnumerator childResult )
    {
      GroupAsyncResult groupAsyncResult = ( GroupAsyncResult )parentAsyncResult;

      SimpleFetchResult prevFootersFetchResult = EndGetPreviousItemFooters( asyncResult );

      if( m_disposed || prevFootersFetchResult == null )
        return new DependentCallResult( null );

      groupAsyncResult.AddFetchResult( prevFootersFetchResult );

      if( !childResult.HasCurrent )
        return CompleteOperation( groupAsyncResult, childResult );

			return new DependentCallResult( null,
				( cb, st ) => this.BeginGetCurrentItemHeadersAndContent(
					cb, st, groupAsyncResult.Context, 1, previousItem, childResult.Current,
					Math.Abs( groupAsyncResult.RemainingFetchCount ), groupAsyncResult.GetFetchUnit() ),
				( par, iar ) => this.CurrentItemHeadersAndContentFetchCallback( par, iar, childResult ) );
    }

    /// <summary>
    /// Adds the current row's headers and content. It then completes, fetches a new child block, or
    /// closes the groups between the current row and the next row in the block.
    /// </summary>
    private DependentCallResult CurrentItemHeadersAndContentFetchCallback(
      AsyncResult parentAsyncResult, IAsyncResult asyncResult, ChildResultEnumerator childResult )
    {
			GroupAsyncResult groupAsyncResult = ( GroupAsyncResult )parentAsyncResult;

      SimpleFetchResult currentItemHeadersFooters = this.EndGetCurrentItemHeadersAndContent( asyncResult );

			if( m_disposed || currentItemHeadersFooters == null )
        return new DependentCallResult( null );

      groupAsyncResult.AddFetchResult( currentItemHeadersFooters );

      // Completing while the block still has rows is accepted here, because the request is filled.
      if( groupAsyncResult.RemainingFetchCount == 0 )
        return CompleteOperation( groupAsyncResult, childResult );

			// The last emitted row becomes the reference for which headers and footers already
			// appear.
			DataPath previousPath = groupAsyncResult.CumulativeFetch.Last();

			// Once the child block is used up but the request is not filled, more child rows are
			// fetched right after the last emitted row.
			if( !childResult.MoveNext() )
			{
				// Resumes one step past the last emitted row, in the fetch direction, for the
				// remaining count. OptimizeParameters turns a header, footer or group row there
				// into a sort position. For example, with 4 rows left fetching backward: move -1,
				// fetch -4.
				JumpMoveAndFetchParameters remainingFetch = new JumpMoveAndFetchParameters(
					 new ItemPosition( previousPath ),
					 groupAsyncResult.GetFetchUnit(), groupAsyncResult.RemainingFetchCount,
					 false,
					 groupAsyncResult.Context );

				return new DependentCallResult( null,
					( cb, st ) => this.BaseBeginJumpMoveAndFetch(
						OptimizeParameters( remainingFetch ), cb, st ),
					( par, iar ) => this.SubsequentFetchCallback( par, iar, previousPath ) );
			}

			// The next row of the block is now current, and the groups it leaves behind
			// previousPath are closed first.
			return new DependentCallResult( null,
				( cb, st ) => this.BeginGetPreviousItemFooters(
					cb, st, groupAsyncResult.Context, 1, previousPath, childResult.Current,
					Math.Abs( groupAsyncResult.RemainingFetchCount ), groupAsyncResult.GetFetchUnit() ),
				( par, iar ) => this.PreviousItemFootersCallback( par, iar, previousPath, childResult ) );
		}

		/// <summary>
		/// For one item, works from depth down to the deepest group level, emitting at each level
		/// either the collapsed group row or the headers of each group entered, and finally the
		/// item itself. Calls recurse one depth at a time and append to one shared fetchResult, so
		/// rows come out outer level first. With two group levels: headers of A, then headers of
		/// A/B, then the item.
		/// </summary>
		private IAsyncResult BeginGetCurrentItemHeadersAndContent( AsyncCallback userCallback, object asyncState,
      DataSourceContext context, int depth, DataPath previousItem, DataPath currentItem, int absoluteFetchCount, int fetchDirection )
    {
			if( context == null )
				throw new ArgumentNullException( "context" );
			if( currentItem == null )
				throw new ArgumentNullException( "currentItem" );

      // The group description count bounds the check below: with two group descriptions, an item
      // path must have depth 3 or more.
      DataSourceGroupContext groupContext = context.GroupContext;

      // Only full item paths are accepted; group-level paths have no content of their own.
      if( currentItem.Depth <= groupContext.GroupDescriptions.Count )
        throw new ArgumentException( "The specified current item must be an expanded item.", "currentItem" );

      if( absoluteFetchCount < 0 )
        throw new ArgumentOutOfRangeException( "absoluteFetchCount", "absoluteFetchCount must be greater than or equal to zero." );

      if( Math.Abs( fetchDirection ) != 1 )
        throw new ArgumentException( "fetchDirection must be 1 or -1.", "fetchDirection" );

			AsyncResult asyncResult = new AsyncResult(
        GetCurrentItemHeadersAndContentCallId, userCallback, asyncState );

      // The previous path is cut to this depth, or kept whole when it is shorter. An empty
      // previous path therefore never equals a depth-1 level, and every header is emitted.
      DataPath previousLevel = ( previousItem != null ) ? previousItem.CreateAncestorOrSamePath(
				Math.Min( depth, previousItem.Depth ) ) : null;
			DataPath currentLevel = currentItem.CreateAncestorOrSamePath( depth );

			// A collapsed level shows one row for the whole group, and only when reaching it from
			// another group.
			if(	groupContext.GroupCollections.IsCollapsedAtTargetLevel( currentLevel, currentLevel.Depth ) )
			{
				IEnumerable<DataPath> items;
				EstimateInt64 count;

				if( ( previousLevel == null ) || ( !Object.Equals( previousLevel, currentLevel ) ) )
				{
					// The collapsed row still counts as one even when nothing more may be fetched,
					// so the extent stays right.
					items = ( absoluteFetchCount != 0 ) ? new DataPath[ 1 ] { currentLevel } : new DataPath[ 0 ];
					count = 1;
				}
				else
				{
					items = new DataPath[ 0 ];
					count = 0;
				}

				// Completes at once; deeper levels and the item stay hidden inside the collapsed
				// group.
				asyncResult.StartSync( new SimpleFetchResult( items, count ) );
			}
			else
			{
				// Shared by the dependent calls. Each call reads FetchedItems.Count when it
				// starts, so later steps get only the room left after earlier rows.
				SimpleFetchResult fetchResult = new SimpleFetchResult();

				if( previousLevel != null )
				{
					DataPath getHeaderPath;

					if( previousLevel.Equals( currentLevel ) )
					{
						getHeaderPath = null;

						// Still in the same group: only resume headers if the previous row was a
						// header item directly under this level.
						if( previousItem.Depth == depth + 1 )
						{
							if( previousItem.LastChild is HeaderFooterDataItem )
								getHeaderPath = previousItem;
						}
					}
					else
					{
						// Entering a new group at this depth emits its whole block, starting from
						// the edge.
						getHeaderPath = currentLevel;
					}

					if( getHeaderPath != null )
					{
						// The headers flag follows the direction: going forward, a group is
						// entered through its headers; going backward, through its footers.
						asyncResult.AddDependentCall(
							( cb, st ) => this.BeginGetHeadersFootersForItem(
								cb, st, context, getHeaderPath,
								absoluteFetchCount - fetchResult.FetchedItems.Count,
								fetchDirection, fetchDirection > 0 ),
							( par, iar ) =>
							{
								SimpleFetchResult result = EndGetHeadersFootersForItem( iar );
								if( result == null )
									return new DependentCallResult( null );

								fetchResult.Add( result );
								return new DependentCallResult( fetchResult );
							} );
					}
				}

        // Not yet at the deepest group level, so recurse one depth down with the same previous and
        // current rows.
        if( depth < groupContext.GroupDescriptions.Count )
				{
					asyncResult.AddDependentCall(
						( cb, st ) => this.BeginGetCurrentItemHeadersAndContent(
							cb, st, context, ( depth + 1 ), previousItem, currentItem,
							( absoluteFetchCount - fetchResult.FetchedItems.Count ), fetchDirection ),
						( par, iar ) =>
						{
							SimpleFetchResult result = EndGetCurrentItemHeadersAndContent( iar );
							if( result == null )
								return new DependentCallResult( null );

							fetchResult.Add( result );
							return new DependentCallResult( fetchResult );
						} );
				}
				else
				{
					// An already-finished call stands in so the item itself is added after the
					// headers, in the same chain.
					asyncResult.AddDependentCall(
						( cb, st ) =>
						{
							// to simulate a DependentCall
							AsyncResult ar = new AsyncResult( Guid.Empty, cb, st );
							ar.StartSync( null );
							return ar;
						},
						( par, iar ) =>
						{
							// Room is what the request still allows after the headers gathered in
							// this chain.
							if( absoluteFetchCount > fetchResult.FetchedItems.Count )
							{
								fetchResult.Add( new DataPath[] { currentItem }, 1 );
							}
							else
							{
								// The item is not returned but still counted as one, so the extent
								// reflects it.
								fetchResult.Add( new DataPath[ 0 ], 1 );
							}

							return new DependentCallResult( fetchResult );
						} );
				}

        // Runs the queued calls in the order they were added: headers of this level, then the
        // deeper level or the item.
        asyncResult.Start();
			}

			return asyncResult;
		}

    private SimpleFetchResult EndGetCurrentItemHeadersAndContent( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( GetCurrentItemHeadersAndContentCallId );

      return asyncResult.GetCallResult<SimpleFetchResult>();
    }

    /// <summary>
    /// Closes the groups the walk leaves between previousItem and currentItem, from depth down to
    /// previousItem's deepest group level, inner levels first. For example, moving forward from
    /// A/B/x to A/C/y emits only the footers of A/B, because the level-1 groups match. With no
    /// currentItem, every level is closed.
    /// </summary>
    private IAsyncResult BeginGetPreviousItemFooters( AsyncCallback userCallback, object asyncState,
      DataSourceContext context, int depth, DataPath previousItem, DataPath currentItem, int absoluteFetchCount, int fetchDirection )
    {
      AsyncResult asyncResult = new AsyncResult(
        GetPreviousItemFootersCallId, userCallback, asyncState );
      SimpleFetchResult fetchResult = new SimpleFetchResult();

      // No levels left to close below this depth.
      if( depth > ( previousItem.Depth - 1 ) )
      {
        // A path of depth 1, such as a collapsed group row at the top level, has no group level to
        // close here.
        asyncResult.StartSync( fetchResult );
        return asyncResult;
      }

      // A null currentItem leaves currentLevel null, so every level of the previous row counts as
      // left.
      DataPath currentLevel = ( currentItem != null ) ? currentItem.CreateAncestorPath( depth ) : null;
      DataPath previousLevel = previousItem.CreateAncestorPath( depth );

      // Deeper levels are closed first so inner footers come before outer ones.
      if( depth < ( previousItem.Depth - 1 ) )
      {
        asyncResult.AddDependentCall(
          ( cb, st ) => this.BeginGetPreviousItemFooters(
            cb, st, context, depth + 1, previousItem, currentItem, absoluteFetchCount, fetchDirection ),
          ( par, iar ) =>
          {
            SimpleFetchResult result = EndGetPreviousItemFooters( iar );
            if( result == null )
              return new DependentCallResult( null );

            fetchResult.Add( result );
            return new DependentCallResult( fetchResult );
          } );
      }

			// Footers of a level are emitted only when the next item leaves that group, or when
			// there is no next item.
			if( !Object.Equals( previousLevel, currentLevel ) )
			{
				// Going backward, a group is left through its headers, so headers are fetched
				// instead of footers. The room shrinks by the rows already gathered from deeper
				// levels.
				asyncResult.AddDependentCall(
					( cb, st ) => this.BeginGetHeadersFootersForItem(
						cb, st, context, previousLevel,
						absoluteFetchCount - fetchResult.FetchedItems.Count,
						fetchDirection, fetchDirection < 0 ),
					( par, iar ) =>
					{
						SimpleFetchResult result = EndGetHeadersFootersForItem( iar );
						if( result == null )
							return new DependentCallResult( null );

						fetchResult.Add( result );
						return new DependentCallResult( fetchResult );
					} );
			}

			// Without dependent calls, the result completes at once as an empty fetch with an
			// exact count of zero.
			if( asyncResult.HasDependentCalls )
			{
        asyncResult.Start();
      }
      else
      {
        asyncResult.StartSync( fetchResult );
      }

      return asyncResult;
    }

    private SimpleFetchResult EndGetPreviousItemFooters( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( GetPreviousItemFootersCallId );

      return asyncResult.GetCallResult<SimpleFetchResult>();
    }

		/// <summary>
		/// Fetches rows from one group's header or footer enumerator. A group path starts at the
		/// block's edge, one step in from before-first or after-last; a path ending in a header or
		/// footer row resumes at that row. The rows kept are cut to absoluteFetchCount, while the
		/// inline count keeps how many rows the block covered.
		/// </summary>
		private IAsyncResult BeginGetHeadersFootersForItem( AsyncCallback userCallback, object asyncState,
			DataSourceContext context, DataPath path, int absoluteFetchCount, int fetchDirection, bool headers )
		{
			if( ( fetchDirection != 1 ) && ( fetchDirection != -1 ) )
				throw new ArgumentException( "fetchDirection must be 1 or -1.", "fetchDirection" );

			AsyncResult asyncResult = new AsyncResult(
				GetHeadersFootersForItemsCallId, userCallback, asyncState );

			bool isHeaderFooterPath = path.LastChild is HeaderFooterDataItem;
			DataPath groupPath = path;

			if( isHeaderFooterPath )
			{
				groupPath = groupPath.ParentPath;

				// A header path asked for as footers, or the reverse, breaks the calling sequence
				// and is treated as an internal error.
				if( headers != ( ( HeaderFooterDataItem )path.LastChild ).IsHeader )
					throw new DataInternalException();
			}

			IAsyncEnumerator<DataPath> headersFootersEnumerator = headers
				? context.GroupContext.GetHeadersEnumerator( groupPath )
				: context.GroupContext.GetFootersEnumerator( groupPath );

			// A count of zero still fetches one row in the given direction, so the extent can be
			// read; only zero rows are kept below by Take.
			int fetchCount = ( absoluteFetchCount == 0 ) ? fetchDirection : absoluteFetchCount * fetchDirection;
			long moveCount;
			SourcePosition sourcePosition;

			// Inside the header or footer block it resumes at that row; otherwise it starts at the
			// edge matching the direction.
			if( isHeaderFooterPath )
			{
				sourcePosition = new ItemPosition( path );
				moveCount = 0;
			}
			else
			{
				moveCount = fetchDirection;
				sourcePosition = ( fetchDirection > 0 ) ? SourcePosition.BeforeFirst : SourcePosition.AfterLast;
			}

			JumpMoveAndFetchParameters callParameters = new JumpMoveAndFetchParameters(
				sourcePosition, moveCount, fetchCount, context );

			asyncResult.Start(
				( cb, st ) => headersFootersEnumerator.BeginJumpMoveAndFetch( callParameters, cb, st ),
				( par, iar ) =>
				{
					JumpMoveAndFetchResult<DataPath> result = headersFootersEnumerator.EndJumpMoveAndFetch(
						( JumpMoveAndFetchAsyncResult )iar );
					if( m_disposed || result == null )
						return new DependentCallResult( null );

					SimpleFetchResult fetchResult;

					if( result.FetchedItems != null )
					{
						// The inline count is the result's maximum fetch count scaled by its fetch
						// unit, or the total count when that is unknown.
						EstimateInt64 count = result.GetMaximumFetchCount();

						if( count != null )
						{
							count *= result.GetFetchUnit();
						}
						else
						{
							count = result.TotalCount;
						}

						// Take keeps at most the room left, and SimpleFetchResult copies the
						// sequence right away.
						fetchResult = new SimpleFetchResult( result.FetchedItems.Take( absoluteFetchCount ), count );
					}
					else
					{
						// No fetched rows gives an empty result with an exact count of zero.
						fetchResult = new SimpleFetchResult( new DataPath[ 0 ], 0 );
					}

					return new DependentCallResult( fetchResult );
				} );

			return asyncResult;
		}

		private SimpleFetchResult EndGetHeadersFootersForItem( IAsyncResult asyncResult )
		{
			asyncResult.ValidateCallEnd( GetHeadersFootersForItemsCallId );

			return asyncResult.GetCallResult<SimpleFetchResult>();
		}

		#endregion Jump, Move and Fetch Methods

		#region Count Methods

		/// <summary>
		/// Counts grouped rows as a chain of steps: child items, default headers and footers per
		/// depth, group counts per depth, then rows hidden by collapsed groups. CalculateTotalCount
		/// combines the results. Each callback names the next call, and after disposal it stops the
		/// chain with null.
		/// </summary>
		public override IAsyncResult BeginCount(
      CountParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      AsyncResult asyncResult = new AsyncResult(
        CountCallId, userCallback, asyncState );
      DataSourceContext context = parameters.Context;
      DataSourceGroupContext groupContext = context.GroupContext;

      EstimateInt64 totalCount = null;
      EstimateInt64 collapsedCount = null;
      IList<EstimateInt64> groupCount = null;
      IList<EstimateInt64> defaultHeadersCounts = null;
      IList<EstimateInt64> defaultFootersCounts = null;

      // Declared before they are assigned, so each lambda can capture the next call. They are
      // invoked only after all the assignments below.
      DependentCall countChildItemsCall = null;
      DependentCall countHeadersCall = null;
      DependentCall countFootersCall = null;
      DependentCall countGroupsCalls = null;
      DependentCall collapsedCountCall = null;

      countChildItemsCall = new DependentCall(
        ( cb, st ) => ChildEnumerator.BeginCount( parameters, cb, st ),
        ( par, iar ) =>
        {
          CountResult childResult = ChildEnumerator.EndCount( iar );
          if( m_disposed || childResult == null )
            return new DependentCallResult( null );

          bool groupCollapsix = groupContext.GroupCollections.Any(
            collection => collection.IsCollapsedByDefault );

					// With any level collapsed by default, or a bounded count while rows are added
					// or hidden, the exact count cannot be derived here.
					if( groupCollapsix || ( ( parameters.StartPosition != null ) && AddOrRemoveItems( groupContext ) ) )
          {
            // Only the child's count, as an estimate, can be given here.
            return new DependentCallResult( new CountResult( childResult.Count.ToEstimate() ) );
          }

          // Kept in the closure for CalculateTotalCount in the last step.
          totalCount = childResult.Count;
          if( totalCount == null )
            return new DependentCallResult( null );

          // Without grouping, the child's count is already the grouped count.
          if( !groupContext.AnyGroup )
            return new DependentCallResult( new CountResult( totalCount ) );

          return new DependentCallResult( null, countHeadersCall );
        } );

      countHeadersCall = new DependentCall(
        ( cb, st ) =>
        {
          Func<DataPath, IAsyncEnumerator> factory = dataPath => groupContext.GetHeadersEnumerator( dataPath );
          return BeginHeadersFootersCount( context, factory, 1, cb, st );
        },
        ( par, iar ) =>
        {
          // Default header counts per depth, one entry for each group level; read later by the
          // collapsed-count and total steps.
          defaultHeadersCounts = EndHeadersFootersCountForDepth( iar );
          if( m_disposed )
            return new DependentCallResult( null );

          return new DependentCallResult( null, countFootersCall );
        } );

      countFootersCall = new DependentCall(
        ( cb, st ) =>
        {
          Func<DataPath, IAsyncEnumerator> factory = dataPath => groupContext.GetFootersEnumerator( dataPath );
          return BeginHeadersFootersCount( context, factory, 1, cb, st );
        },
        ( par, iar ) =>
        {
          defaultFootersCounts = EndHeadersFootersCountForDepth( iar );
          if( m_disposed )
            return new DependentCallResult( null );

          return new DependentCallResult( null, countGroupsCalls );
        } );

      countGroupsCalls = new DependentCall(
        ( cb, st ) =>
        {
          SortPosition sortPosition = parameters.StartPosition;
          int groupCount2 = groupContext.GroupCollections.Count;

          // With no start position, the group count uses a sort position on the group columns with
          // no values and side Before.
          if( sortPosition == null )
          {
            sortPosition = new SortPosition(
              context.GetCurrentSortOrder().Take( groupCount2 ).ToList(),
              new List<object>( 0 ), StartPosition.Before );
          }

          CountParameters newParams = new CountParameters(
            sortPosition,
            parameters.TargetGroup,
            parameters.Context );

          return BeginGroupCount( newParams, cb, st );
        },
        ( par, iar ) =>
        {
          GroupCountResult result = EndGroupCount( iar );
          if( m_disposed )
            return new DependentCallResult( null );

          // Group counts may stay null; a missing group count makes every header and footer
          // product an estimate.
          groupCount = ( result != null ) ? result.GroupCounts : null;
          return new DependentCallResult( null, collapsedCountCall );
        } );

      // With no limit, counts the rows hidden by every qualifying collapsed group in the list.
      collapsedCountCall = new DependentCall(
        ( cb, st ) => BeginCollapsedGroupCount( context, null, false, false,
          defaultHeadersCounts, defaultFootersCounts, cb, st ),
        ( par, iar ) =>
        {
          collapsedCount = EndCollapsedGroupCount( iar );
          if( m_disposed )
            return new DependentCallResult( null );

          EstimateInt64 totalBounded = CalculateTotalCount(
            groupContext, totalCount, collapsedCount, groupCount,
            defaultHeadersCounts, defaultFootersCounts );
          return new DependentCallResult( new CountResult( totalBounded ) );
        } );

      // Only the first call is started here; each callback hands on the next one.
      asyncResult.Start( countChildItemsCall );

      return asyncResult;
    }

    public override CountResult EndCount( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( CountCallId );

      return asyncResult.GetCallResult<CountResult>();
    }

    /// <summary>
    /// Turns a child item count into a grouped row count. Headers and footers of every group at
    /// every depth are added through CalculateGroupCount from the root, then the rows hidden by
    /// collapsed groups are subtracted. For example, 16 rows with 5 hidden give 11. A missing
    /// collapsed count makes the total an estimate.
    /// </summary>
    private EstimateInt64 CalculateTotalCount( DataSourceGroupContext context, EstimateInt64 totalCount, EstimateInt64 collapsedCount,
			IList<EstimateInt64> groupCounts, IList<EstimateInt64> defaultHeadersCounts, IList<EstimateInt64> defaultFootersCounts )
    {
      if( totalCount == null )
        throw new ArgumentNullException( "totalCount" );

      EstimateInt64 result = totalCount;
      result = this.CalculateGroupCount( context, DataPath.Empty, totalCount, groupCounts,
        defaultHeadersCounts, defaultFootersCounts );

      if( collapsedCount != null )
      {
        result -= collapsedCount;

        // Subtracting collapsed rows can go negative when counts are estimates; the magnitude is
        // kept but flagged as an estimate.
        if( result.Value < 0 )
          result = new EstimateInt64( -result.Value, true );
      }
      else
      {
        result = result.ToEstimate();
      }
      return result;
    }

    /// <summary>
    /// Translates the child's end offset and total count, both in child rows, into grouped rows.
    /// The inputs pass through unchanged when neither is present or when grouping adds and hides no
    /// rows. Under the NoCount policy they become estimates. Otherwise it queues the counts each
    /// value needs and leaves the arithmetic to EndResolveCountValues.
    /// </summary>
    private IAsyncResult BeginResolveCountValues(
			DataSourceContext context, int endPositionDirection,
			EstimateInt64 remainingFetchCount, DataPath endPositionItem, RelativeOffset endPositionOffset,
			EstimateInt64 totalCount, AsyncCallback userCallback, object asyncState )
    {
      ContextAsyncResult asyncResult = new ContextAsyncResult(
        ResolveCountCallId, userCallback, asyncState );
      bool containsEndPosition = ( endPositionOffset != null );
      bool containsTotalCount = ( totalCount != null );
      DataSourceGroupContext groupContext = context.GroupContext;

      // && binds before ||, so this reads: nothing to resolve, or no rows added or hidden.
      if( !containsEndPosition && !containsTotalCount || !AddOrRemoveItems( groupContext ) )
      {
        asyncResult.StartSync( new Tuple<RelativeOffset, EstimateInt64>( endPositionOffset, totalCount ) );
        return asyncResult;
      }

      if( groupContext.GroupCountPolicy == GroupCountPolicy.NoCount )
      {
        asyncResult.StartSync( new Tuple<RelativeOffset, EstimateInt64>(
          endPositionOffset.ToEstimate(), totalCount.ToEstimate() ) );
        return asyncResult;
      }

      ResolveCountData countData = new ResolveCountData();
      countData.EndPositionOffset = endPositionOffset;
      countData.TotalCount = totalCount;
			countData.Context = groupContext;

      // A non-null call context tells EndResolveCountValues to compute from countData. The early
      // returns leave it null and store the tuple as the result.
      asyncResult.CallContext = countData;

      DependentCall countHeadersCall = null;
      DependentCall countFootersCall = null;
      DependentCall groupCountsCall = null;
      DependentCall collapsedCountCall = null;
      // Captured by the unfiltered callbacks and set below before any call runs. When it is true,
      // those callbacks copy their values into the filtered fields.
      bool filteredCountsEqualUnfilteredCounts = false;

      bool anyHeaderOrFooter = groupContext.AnyHeaderFooter;
      countHeadersCall = new DependentCall(
        ( cb, st ) =>
        {
          Func<DataPath, IAsyncEnumerator> factory = dataPath => groupContext.GetHeadersEnumerator( dataPath );
					return BeginHeadersFootersCount( context, factory, 1, cb, st );
        },
        ( par, iar ) =>
        {
          countData.DefaultHeadersCounts = this.EndHeadersFootersCountForDepth( iar );
          // The value lands in countData, so the callback returns no result of its own.
          return null;
        } );

      countFootersCall = new DependentCall(
        ( cb, st ) =>
        {
          Func<DataPath, IAsyncEnumerator> factory = dataPath => groupContext.GetFootersEnumerator( dataPath );
					return BeginHeadersFootersCount( context, factory, 1, cb, st );
				},
				( par, iar ) =>
        {
          countData.DefaultFootersCounts = this.EndHeadersFootersCountForDepth( iar );
          return null;
        } );

      groupCountsCall = new DependentCall(
        ( cb, st ) => BeginSubGroupCounts( context, DataPath.Empty, cb, st ),
        ( par, iar ) =>
        {
          countData.UnfilteredGroupCounts = EndSubGroupCounts( iar );
          if( filteredCountsEqualUnfilteredCounts )
            countData.FilteredGroupCounts = countData.UnfilteredGroupCounts;

          return null;
        } );

      collapsedCountCall = new DependentCall(
        ( cb, st ) => this.BeginCollapsedGroupCount(
          context, null, false, false, countData.DefaultHeadersCounts, countData.DefaultFootersCounts, cb, st ),
        ( par, iar ) =>
        {
          countData.UnfilteredCollapsedGroupCount = this.EndCollapsedGroupCount( iar );
          if( filteredCountsEqualUnfilteredCounts )
            countData.FilteredCollapsedGroupCount = countData.UnfilteredCollapsedGroupCount;

          return null;
        } );

			// Header and footer counts are queued first, because the collapsed-count calls read
			// DefaultHeadersCounts and DefaultFootersCounts from countData when they start, not
			// when they are created.
			if( anyHeaderOrFooter )
			{
				asyncResult.AddDependentCall( countHeadersCall );
				asyncResult.AddDependentCall( countFootersCall );
			}

			if( containsEndPosition )
      {
				// True when the end position lies on the side where the fetch started: moving
				// forward against an after-last reference, or backward against a before-first one.
				bool isEndPositionAtFetchStart = ( endPositionDirection > 0 ) == ( endPositionOffset.ReferencePosition == ReferencePoint.AfterLast );

				if( endPositionItem == null )
        {
          // End position at the fetch start with no item means nothing precedes it, so every
          // filtered count is zero.
          if( isEndPositionAtFetchStart )
          {
            countData.FilteredCollapsedGroupCount = 0;
            countData.FilteredGroupCounts = Enumerable.Repeat( new EstimateInt64( 0, false ), groupContext.GroupDescriptions.Count ).ToList();
          }
          else
          {
            // End position at the far side with no item covers the whole list, so the filtered
            // counts reuse the unfiltered ones computed below.
            filteredCountsEqualUnfilteredCounts = true;
          }
        }
        else
        {
					countData.FilteredCollapsedGroupCountIncludeEndPosition = isEndPositionAtFetchStart;
					countData.EndPositionItemCollapsedDepth = groupContext.GroupCollections.GetCollapsedDepth( endPositionItem );

					// Counts the rows hidden by collapsed groups on the reference side of the end
					// item. isUpperLimit is true when the offset is measured from after the last
					// row.
					DependentCall collapsedCountForFilterCall = new DependentCall(
            ( cb, st ) => BeginCollapsedGroupCount( context, endPositionItem,
              countData.FilteredCollapsedGroupCountIncludeEndPosition, ( countData.EndPositionOffset.ReferencePosition == ReferencePoint.AfterLast ),
              countData.DefaultHeadersCounts, countData.DefaultFootersCounts, cb, st ),
            ( par, iar ) =>
            {
              countData.FilteredCollapsedGroupCount = this.EndCollapsedGroupCount( iar );
              return null;
            } );

          // The sort order is reversed when the offset is measured from before the first row, so
          // the group count runs from the end item's groups toward that reference.
          SortPosition groupPosition = GetGroupPosition( context, m_groupHelper, endPositionItem, countData.EndPositionOffset.ReferencePosition == ReferencePoint.BeforeFirst );

          DependentCall groupCountForFilterCall = new DependentCall(
            ( cb, st ) => this.BeginGroupCount( new CountParameters( groupPosition, context ), cb, st ),
            ( par, iar ) =>
            {
              GroupCountResult result = this.EndGroupCount( iar );
              countData.FilteredGroupCounts = ( result != null ) ? result.GroupCounts : null;

              return null;
            } );

					// Group counts before the end matter only for header and footer rows.
					if( anyHeaderOrFooter )
					{
						asyncResult.AddDependentCall( groupCountForFilterCall );
					}
					asyncResult.AddDependentCall( collapsedCountForFilterCall );
				}

				// The offset reported by the child is taken back by the items still to fetch so it
				// refers to the last returned row.
				countData.EndPositionOffset = DataUtils.CalculateRelativeOffset(
					countData.EndPositionOffset, -( long )remainingFetchCount.Value, false );

				if( remainingFetchCount.IsEstimate )
					countData.EndPositionOffset = countData.EndPositionOffset.ToEstimate();
			}

			// Whole-list counts are needed for the total, or to stand in for the filtered ones
			// when the end lies past every row.
			if( containsTotalCount || filteredCountsEqualUnfilteredCounts )
			{
				if( anyHeaderOrFooter )
				{
					asyncResult.AddDependentCall( groupCountsCall );
				}
				asyncResult.AddDependentCall( collapsedCountCall );
      }

      if( asyncResult.HasDependentCalls )
      {
        asyncResult.Start();
      }
      else
      {
        // No call was queued, but the call context is set, so EndResolveCountValues still applies
        // the adjustments using the values already in countData.
        asyncResult.StartSync( null );
      }

      return asyncResult;
    }

    /// <summary>
    /// Applies the counts gathered by BeginResolveCountValues. The end offset gains the headers and
    /// footers of the groups before it and loses the rows hidden by collapsed groups. The total is
    /// rebuilt by CalculateTotalCount from the unfiltered counts.
    /// </summary>
    private Tuple<RelativeOffset, EstimateInt64> EndResolveCountValues( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( ResolveCountCallId );

      ContextAsyncResult asyncResult2 = ( ContextAsyncResult )asyncResult;
      if( asyncResult2.CallContext == null )
      {
        return asyncResult2.GetCallResult<Tuple<RelativeOffset, EstimateInt64>>();
      }

      ResolveCountData countData = ( ResolveCountData )asyncResult2.CallContext;
      RelativeOffset endPositionOffset = countData.EndPositionOffset;
      EstimateInt64 totalCount = countData.TotalCount;
			DataSourceGroupContext groupContext = countData.Context;

			if( endPositionOffset != null )
      {
        // Starts from the child's offset, already stepped back by the rows still to fetch.
        EstimateInt64 total = endPositionOffset.EstimateValue;

        if( groupContext.AnyHeaderFooter )
        {
          if( countData.FilteredGroupCounts != null )
          {
            IList<EstimateInt64> headersCounts = countData.DefaultHeadersCounts;
            IList<EstimateInt64> footersCounts = countData.DefaultFootersCounts;
            IList<EstimateInt64> swap;

						// Counting from the end reverses the roles: footers come before items, so
						// the header and footer lists are swapped.
						if(	endPositionOffset.ReferencePosition == ReferencePoint.AfterLast )
						{
							swap = headersCounts;
							headersCounts = footersCounts;
							footersCounts = swap;
						}

						int collapsedDepth = countData.EndPositionItemCollapsedDepth;
						bool includeCurrentGroup = countData.FilteredCollapsedGroupCountIncludeEndPosition;

						// For example, take 3 groups at depth 1 before the end, one header and one
						// footer each, the end group not included and nothing collapsed. Footers
						// add (3 - 1) * 1 = 2 and headers add 3 * 1 = 3, so an offset of 10
						// becomes 15.
						for( int depth2 = 0; depth2 < countData.FilteredGroupCounts.Count; depth2++ )
            {
              EstimateInt64 groupCount = countData.FilteredGroupCounts[ depth2 ];
              EstimateInt64 headerCount = headersCounts[ depth2 ];
              EstimateInt64 footerCount = footersCounts[ depth2 ];
							// Levels deeper than the end item's collapsed level are hidden; a
							// collapsedDepth of 0 means nothing around the end item is collapsed.
							bool deeperItemCollapsed = ( collapsedDepth == 0 ) || ( depth2 < collapsedDepth - 1 );

							// When the end item's group is included, all of its footers count;
							// otherwise its own group is still open and one group's footers are
							// left out.
							if( includeCurrentGroup && !deeperItemCollapsed )
              {
                total = AddEstimates( total, MultiplyEstimates( groupCount, footerCount ) );
              }
              else
              {
                if( groupCount.Value > 0 )
                  total = AddEstimates( total, MultiplyEstimates( groupCount - 1, footerCount ) );
              }

							// Headers work the other way round: the current group's header is
							// already passed unless the group itself is excluded.
							if( !includeCurrentGroup && !deeperItemCollapsed )
							{
								if( groupCount.Value > 0 )
									total = AddEstimates( total, MultiplyEstimates( groupCount - 1, headerCount ) );
							}
							else
							{
								total = AddEstimates( total, MultiplyEstimates( groupCount, headerCount ) );
							}
						}
					}
					else
          {
            // Without filtered group counts the headers and footers cannot be placed, so the
            // offset is only an estimate.
            total = total.ToEstimate();
          }
        }

        // Rows hidden by collapsed groups before the end are taken off; an unknown hidden count
        // makes the offset an estimate.
        if( groupContext.AnyCollapsedGroup )
        {
          if( countData.FilteredCollapsedGroupCount != null )
          {
            total -= countData.FilteredCollapsedGroupCount;
          }
          else
          {
            total = total.ToEstimate();
          }
        }

        endPositionOffset = new RelativeOffset( total, endPositionOffset.ReferencePosition );
      }

      if( totalCount != null )
      {
        totalCount = CalculateTotalCount( groupContext, totalCount,
          countData.UnfilteredCollapsedGroupCount, countData.UnfilteredGroupCounts,
					countData.DefaultHeadersCounts, countData.DefaultFootersCounts );
      }

      return new Tuple<RelativeOffset, EstimateInt64>( endPositionOffset, totalCount );
    }

		/// <summary>
		/// Counts the default headers or footers of any group at each depth, recursing from depth
		/// to the deepest group level. The list is indexed by depth - 1: with two group levels it
		/// holds the depth-1 count and then the depth-2 count, with null wherever a count was
		/// unknown.
		/// </summary>
		private IAsyncResult BeginHeadersFootersCount( DataSourceContext context,
			Func<DataPath, IAsyncEnumerator> headerOrFooterEnumFactory, int depth, AsyncCallback userCallback, object asyncState )
		{
			AsyncResult asyncResult = new AsyncResult( HeadersFootersCountCallId,
				userCallback, asyncState );

			// GroupDataItem.Any at every level asks for the default headers or footers of any
			// group at that depth.
			DataPath path = new DataPath( Enumerable.Repeat( GroupDataItem.Any, depth ).ToArray() );
			IAsyncEnumerator headersOrFootersEnumerator = headerOrFooterEnumFactory( path );
			List<EstimateInt64> result = new List<EstimateInt64>();

			asyncResult.AddDependentCall(
				( cb, st ) => headersOrFootersEnumerator.BeginCount( new CountParameters( context ), cb, st ),
				( par, iar ) =>
				{
					CountResult countResult = headersOrFootersEnumerator.EndCount( iar );
					// A missing count is stored as null so depths stay aligned with their index.
					result.Add( countResult != null ? countResult.Count : null );
					return new DependentCallResult( result );
				} );

			// Deeper counts are appended after this depth's count, which keeps the list in depth
			// order.
			if( depth < context.GroupContext.GroupDescriptions.Count )
			{
				asyncResult.AddDependentCall(
					( cb, st ) => this.BeginHeadersFootersCount(
						context, headerOrFooterEnumFactory, depth + 1, cb, st ),
					( par, iar ) =>
					{
						List<EstimateInt64> countListForDepth = this.EndHeadersFootersCountForDepth( iar );
						if( m_disposed || countListForDepth == null )
							return new DependentCallResult( null );

						result.AddRange( countListForDepth );

						return new DependentCallResult( result );
					} );
			}

			asyncResult.Start();

			return asyncResult;
		}

		private List<EstimateInt64> EndHeadersFootersCountForDepth( IAsyncResult asyncResult )
		{
			asyncResult.ValidateCallEnd( HeadersFootersCountCallId );

			return asyncResult.GetCallResult<List<EstimateInt64>>();
		}

    /// <summary>
    /// Counts rows hidden by collapsed groups. For each qualifying collapsed entry it gets the
    /// group's item count, adds its nested headers and footers when there are any, and adds that
    /// size minus one to a running difference. A limit keeps only the groups on one side of a path,
    /// chosen by isUpperLimit.
    /// </summary>
    private IAsyncResult BeginCollapsedGroupCount( DataSourceContext context, DataPath limit,
      bool isLimitIncluded, bool isUpperLimit, IList<EstimateInt64> defaultHeadersCount,
      IList<EstimateInt64> defaultFootersCount, AsyncCallback userCallback, object asyncState )
    {
      DataSourceGroupContext groupContext = context.GroupContext;
      int groupCount = groupContext.GroupDescriptions.Count;

      // Both lists, when given, must hold one count per group description, because they are
      // indexed by depth.
      if( defaultHeadersCount != null )
      {
        if( defaultHeadersCount.Count != groupCount )
          throw new ArgumentException( "The specified defaultHeadersCount must be equal to the size of the GroupDescriptions collection.", "defaultHeadersCount" );
      }

      if( defaultFootersCount != null )
      {
        if( defaultFootersCount.Count != groupCount )
          throw new ArgumentException( "The specified defaultFootersCount must be equal to the size of the GroupDescriptions collection.", "defaultFootersCount" );
      }

      AsyncResult asyncResult = new AsyncResult( RangeCountCallId, userCallback, asyncState );

      EstimateInt64 collapsedCountDiff = 0;
      // Walked only by getNextCall. subCountCall and subGroupCountsCall read Current when they
      // start, so Current stays on the group being measured until its calls finish.
      IEnumerator<GroupExpansionState> collapsedGroups = groupContext.GroupCollections.GetGroupExpansionStateEnumerator();
      Func<EstimateInt64, DependentCallResult> getNextCall = null;
      DependentCall subCountCall = null;
      DependentCall subGroupCountsCall = null;
      bool anyHeaderOrFooter = groupContext.AnyHeaderFooter;

      // Gets the group's item count, either from the cache or from the child.
      subCountCall = new DependentCall(
        ( cb, st ) => BeginGroupItemCount( context, collapsedGroups.Current.Path, cb, st ),
        ( par, iar ) =>
        {
          EstimateInt64 result = this.EndGroupItemCount( iar );
          if( m_disposed )
            return new DependentCallResult( null );

          // Only a non-empty group with headers or footers needs its sub-group counts; the item
          // count is passed on as the async state of the next call.
          if( anyHeaderOrFooter && ( result != null ) && result.Value != 0 )
            return new DependentCallResult( result, subGroupCountsCall );

          return getNextCall.Invoke( result );
        } );

      subGroupCountsCall = new DependentCall(
        ( cb, st ) => BeginSubGroupCounts( context, collapsedGroups.Current.Path, cb, st ),
        ( par, iar ) =>
        {
          EstimateInt64 subCount = ( EstimateInt64 )iar.AsyncState;
          IList<EstimateInt64> subCounts = this.EndSubGroupCounts( iar );
          if( m_disposed )
            return new DependentCallResult( null );

          // Group size including the headers and footers of its nested levels, before the one-row
          // deduction in getNextCall.
          EstimateInt64 result = this.CalculateGroupCount( groupContext, collapsedGroups.Current.Path, subCount, subCounts, defaultHeadersCount, defaultFootersCount );

          return getNextCall.Invoke( result );
        } );

      // Adds the finished group's hidden rows, then advances to the next qualifying collapsed
      // entry and returns it as the next call. When none is left, the running difference is the
      // result.
      getNextCall =
        ( currentGroupCount ) =>
        {
          if( currentGroupCount == null )
          {
            collapsedCountDiff = collapsedCountDiff.ToEstimate();
          }
          else
          {
            // A non-empty collapsed group still shows one row, so it hides count - 1 rows; e.g. a
            // collapsed group of 12 rows removes 11 from the total.
            if( currentGroupCount.Value != 0 )
              currentGroupCount -= 1;

            collapsedCountDiff += currentGroupCount;
          }

          DependentCall nextCall = null;
          while( ( nextCall == null ) && collapsedGroups.MoveNext() )
          {
            // Expanded entries in the expansion state list cannot be measured here, so the running
            // difference turns into an estimate.
            if( collapsedGroups.Current.State == GroupExpansionStates.Expanded )
            {
              collapsedCountDiff = collapsedCountDiff.ToEstimate();
              continue;
            }

            DataPath collapsedGroup = collapsedGroups.Current.Path;
            int collapsedGroupDepth = groupContext.GroupCollections.GetCollapsedDepth( collapsedGroup );

            // should only happen when there is a level that is default collapsed (depth = 0)
            if( collapsedGroupDepth < collapsedGroup.Depth )
              continue;

            if( limit != null )
            {
              bool sameGroup = false;

              Func<bool> isCompareLimit;
              if( !isUpperLimit )
              {
                // Kept as a deferred test, so the comparison runs only for groups outside the
                // limit's own branch. Groups for which Compare(limit, group) is negative are
                // skipped; with isUpperLimit, groups for which it is positive are skipped.
                isCompareLimit = () => m_groupHelper.Compare( context, limit, collapsedGroup ) < 0;
              }
              else
              {
                isCompareLimit = () => m_groupHelper.Compare( context, limit, collapsedGroup ) > 0;
              }

              sameGroup = ( collapsedGroup.IsAncestorOf( limit ) ||
                collapsedGroup.IsDescendantOf( limit ) || collapsedGroup.Equals( limit ) );

              // When a limit is given, only collapsed groups on the fetched side of it are
              // counted; a group containing or contained by the limit counts only when the limit
              // is included.
              if( ( sameGroup && !isLimitIncluded ) ||
                ( !sameGroup && isCompareLimit() ) )
              {
                continue;
              }
            }

            nextCall = subCountCall;
          }

          return new DependentCallResult( collapsedCountDiff, nextCall );
        };

      // Seeding with zero starts the chain; if no collapsed group qualifies, the result completes
      // synchronously with a difference of zero.
      DependentCallResult initialResult = getNextCall( 0 );
      // The first qualifying group's call starts the chain directly, and its callbacks then return
      // the following ones.
      DependentCall call = initialResult.NextCall;
      if( call != null )
      {
        asyncResult.Start( call.AsyncCall, call.IntermediateCallback );
      }
      else
      {
        asyncResult.StartSync( initialResult.ResultData );
      }

      return asyncResult;
    }

    private EstimateInt64 EndCollapsedGroupCount( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( RangeCountCallId );

      return asyncResult.GetCallResult<EstimateInt64>();
    }

    /// <summary>
    /// Item count of one group: a cached value when the policy allows, or else a child count over
    /// the group's sort position. EndGroupItemCount stores the answer in m_subCountCache under a
    /// caching policy.
    /// </summary>
    public IAsyncResult BeginGroupItemCount( DataSourceContext context, DataPath groupPath, AsyncCallback userCallback, object asyncState )
    {
      return this.BeginSubCall<EstimateInt64>(
        SubCountCallId,
        ( param, cb, st ) => ChildEnumerator.BeginCount( param, cb, st ),
        ( iar ) =>
        {
          CountResult result = ChildEnumerator.EndCount( iar );
          return ( result != null ) ? ( object )result.Count : null;
        },
        ( ctx, dataPath ) => this.TryGetSubCount( ctx.GroupContext, dataPath ),
        context, groupPath, userCallback, asyncState );
    }

    public EstimateInt64 EndGroupItemCount( IAsyncResult asyncResult )
    {
      return ( EstimateInt64 )this.EndSubCall( asyncResult, SubCountCallId, m_subCountCache );
    }

    /// <summary>
    /// Sub-group counts per depth inside one group, cached in m_subGroupCountsCache the same way.
    /// </summary>
    private IAsyncResult BeginSubGroupCounts( DataSourceContext context, DataPath groupPath,
      AsyncCallback userCallback, object asyncState )
    {
      return this.BeginSubCall<IList<EstimateInt64>>(
        SubGroupCountsCallId,
        ( param, cb, st ) => BeginGroupCount( param, cb, st ),
        ( iar ) =>
        {
          GroupCountResult result = EndGroupCount( iar );
          return ( result != null ) ? ( object )result.GroupCounts : null;
        },
        ( ctx, dataPath ) => this.TryGetSubGroupCounts( ctx.GroupContext, dataPath ),
        context, groupPath, userCallback, asyncState );
    }

    private IList<EstimateInt64> EndSubGroupCounts( IAsyncResult asyncResult )
    {
      return ( IList<EstimateInt64> )this.EndSubCall( asyncResult, SubGroupCountsCallId, m_subGroupCountsCache );
    }

    /// <summary>
    /// Shared path for cached group counts. The context and group path travel along as the call
    /// context, so EndSubCall knows where to store the result. A cache hit completes synchronously.
    /// </summary>
    private IAsyncResult BeginSubCall<T>( Guid callId,
      Func<CountParameters, AsyncCallback, object, IAsyncResult> beginCall,
      Func<IAsyncResult, object> endCall,
      Func<DataSourceContext, DataPath, T> cacheAccess,
      DataSourceContext context, DataPath groupPath, AsyncCallback userCallback, object asyncState )
    {
      ContextAsyncResult asyncResult = new ContextAsyncResult(
        callId, userCallback, asyncState );
      asyncResult.CallContext = new Tuple<DataSourceContext, DataPath>( context, groupPath );

      // A cached count, when the policy allows, avoids querying the child.
      T result = cacheAccess( context, groupPath );
      if( result != null )
      {
        asyncResult.StartSync( result );
      }
      else
      {
        SortPosition groupPosition = GetGroupPosition( context, m_groupHelper, groupPath, false );
        CountParameters countParameters = new CountParameters(
          groupPosition,
          true,
          context );

        asyncResult.Start( ( cb, st ) => beginCall( countParameters, cb, st ),
          ( par, iar ) => new DependentCallResult( endCall( iar ) ) );
      }

      return asyncResult;
    }

    /// <summary>
    /// Stores a non-null result under a caching policy, including one that came from the cache.
    /// Under CacheAsEstimates, a value read back as an estimate is therefore written back flagged
    /// as an estimate.
    /// </summary>
    private object EndSubCall( IAsyncResult asyncResult, Guid callId, IDictionary cache )
    {
      asyncResult.ValidateCallEnd( callId );
      Tuple<DataSourceContext, DataPath> callContext = asyncResult.GetCallContext<Tuple<DataSourceContext, DataPath>>();
      DataSourceGroupContext context = callContext.Item1.GroupContext;
      DataPath groupPath = callContext.Item2;
      object result = asyncResult.GetCallResult<object>();

      if( result != null )
      {
        // Results are cached only under a caching policy; an existing entry is replaced.
        if( context.GroupCountPolicy == GroupCountPolicy.Cache ||
          context.GroupCountPolicy == GroupCountPolicy.CacheAsEstimates )
        {
          if( cache.Contains( groupPath ) )
          {
            cache[ groupPath ] = result;
          }
          else
          {
            cache.Add( groupPath, result );
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Adds the headers and footers of each depth below groupPath to an item count. A count of zero
    /// or less is returned unchanged, since an empty group adds none. For the root and for a group
    /// at depth 1, startDepth is 1, so the lists are read from index 0.
    /// </summary>
    private EstimateInt64 CalculateGroupCount( DataSourceGroupContext context, DataPath groupPath,
      EstimateInt64 basicCount, IList<EstimateInt64> subLevelGroupCount,
			IList<EstimateInt64> defaultHeadersCount, IList<EstimateInt64> defaultFootersCount )
    {
      if( basicCount == null )
        throw new ArgumentNullException( "basicCount" );

      if( ( basicCount.Value > 0 ) )
      {
        int startDepth = Math.Max( groupPath.Depth, 1 );

        if( context.AnyHeaderFooter )
        {
					if( ( defaultHeadersCount != null ) || ( defaultFootersCount != null ) )
					{
						Action<int, IList<EstimateInt64>> addFunc =
							( index, headersFootersCounts ) =>
							{
								EstimateInt64 h = null;
								EstimateInt64 s = null;

								if( headersFootersCounts != null )
									h = headersFootersCounts[ index - 1 ];

								// Each depth adds headers-per-group times groups-at-that-depth;
								// e.g. 10 items, 3 groups at depth 1 with 1 header and 1 footer
								// each gives 10 + 3 + 3 = 16.
								if( subLevelGroupCount != null )
									s = subLevelGroupCount[ index - 1 ];

								EstimateInt64 product = MultiplyEstimates( h, s );
								basicCount = AddEstimates( basicCount, product );
							};

						for( int depth = startDepth; depth <= context.GroupDescriptions.Count; depth++ )
						{
							addFunc( depth, defaultHeadersCount );
							addFunc( depth, defaultFootersCount );
						}
					}

					// If either headers or footers counts are missing, the missing side
					// contributed nothing, so the total can only be an estimate.
					if( ( defaultHeadersCount == null ) || ( defaultFootersCount == null ) )
					{
						// one is null, so it added some error ranges
						basicCount = basicCount.ToEstimate();
					}
        }
      }

      return basicCount;
    }

    private EstimateInt64 AddEstimates( EstimateInt64 first, EstimateInt64 second )
    {
      return EstimatesOperation( first, second,
        ( a, b ) => a + b );
    }

    private EstimateInt64 MultiplyEstimates( EstimateInt64 first, EstimateInt64 second )
    {
      return EstimatesOperation( first, second,
        ( a, b ) => a * b );
    }

    /// <summary>
    /// Shared rule for adding and multiplying: two nulls give null; one null returns the other
    /// operand flagged as an estimate, so 5 plus null gives an estimated 5. Two values combine and
    /// stay exact only if both were exact.
    /// </summary>
    private EstimateInt64 EstimatesOperation( EstimateInt64 first, EstimateInt64 second, Func<Int64, Int64, Int64> operation )
    {
      if( first == null && second == null )
      {
        return null;
      }

      EstimateInt64 result = null;

      if( first == null )
      {
        result = second.ToEstimate();
      }
      else if( second == null )
      {
        result = first.ToEstimate();
      }
      else
      {
        result = new EstimateInt64(
          operation( first.Value, second.Value ), first.IsEstimate || second.IsEstimate );
      }

      return result;
    }

    /// <summary>
    /// Builds an equality filter on each grouped property for the values in groupPath. The root
    /// gives null, a single level gives its one filter, and more levels give an AND of them.
    /// </summary>
    private FilterExpressionBase CreateFilterForGroup(
      DataSourceGroupContext context, DataPath groupPath )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );
      if( groupPath == null )
        throw new ArgumentNullException( "groupPath" );

      if( groupPath.Depth == 0 )
        return null;

      List<FilterExpressionBase> filters = new List<FilterExpressionBase>();
      for( int index = 0; index < groupPath.Depth; index++ )
      {
        GroupDescription sortDesc = context.GroupDescriptions[ index ];
        DataItem item = groupPath[ index ];

        filters.Add( new FilterExpression(
          sortDesc.GetPropertyName(), FilterOperator.Equal, item.Data ) );
      }

      if( filters.Count == 1 )
        return filters[ 0 ];

      return new AndFilterExpression( filters );
    }

    /// <summary>
    /// Under CacheAsEstimates a new list of estimated values is returned, while the cached list
    /// itself keeps its flags.
    /// </summary>
    private IList<EstimateInt64> TryGetSubGroupCounts( DataSourceGroupContext context, DataPath groupPath )
    {
			Func<object, object> toEstimate = counts =>
				( ( IList<EstimateInt64> )counts ).Select( value => value.ToEstimate() ).ToList();

			IList<EstimateInt64> cachedCount = ( IList<EstimateInt64> )TryGetCachedCountValue(
        this.m_subGroupCountsCache, context, toEstimate, groupPath );

      return cachedCount; 
    }

    private EstimateInt64 TryGetSubCount( DataSourceGroupContext context, DataPath groupPath )
    {
      Func<object, object> toEstimate = count => ( ( EstimateInt64 )count ).ToEstimate();

      return ( EstimateInt64 )this.TryGetCachedCountValue(
        this.m_subCountCache, context, toEstimate, groupPath );
    }

    /// <summary>
    /// Returns null when the policy does not cache or the path has no entry. Otherwise it returns
    /// the cached value, turned into an estimate under CacheAsEstimates.
    /// </summary>
    private object TryGetCachedCountValue( IDictionary cache, DataSourceGroupContext context,
      Func<object, object> toEstimate, DataPath groupPath )
    {
      if( cache == null )
        throw new ArgumentNullException( "cache" );
      if( context == null )
        throw new ArgumentNullException( "context" );

      object cachedCount = null;

      if( context.GroupCountPolicy == GroupCountPolicy.Cache ||
        context.GroupCountPolicy == GroupCountPolicy.CacheAsEstimates )
      {
        if( cache.Contains( groupPath ) )
        {
          cachedCount = cache[ groupPath ];

          if( context.GroupCountPolicy == GroupCountPolicy.CacheAsEstimates )
            cachedCount = toEstimate( cachedCount );
        }
      }

      return cachedCount;
    }

    #endregion Count Methods

    #region DataSourceChanged Methods

    /// <summary>
    /// Rewrites child change notifications for the grouped view. The base transform runs first;
    /// with no grouping its output is returned as is. Otherwise each event is rewritten by action
    /// and the results are flattened in order, and an unknown action throws NotSupportedException.
    /// </summary>
    protected override IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgs(
           DataSourceContext context, DataSourceChangedEventArgs e )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );
      
			IEnumerable<DataSourceChangedEventArgs> expandAndCollapsedEventArgs = base.TransformDataSourceChangedEventArgs( context, e );
      DataSourceGroupContext groupContext = context.GroupContext;

      if( !groupContext.AnyGroup )
        return expandAndCollapsedEventArgs;
      
      List<DataSourceChangedEventArgs> transformedEventArgs = new List<DataSourceChangedEventArgs>();

			foreach( DataSourceChangedEventArgs eventArg in expandAndCollapsedEventArgs )
      {
        switch( eventArg.Action )
        {
          case DataSourceChangedAction.Add:
            transformedEventArgs.AddRange( TransformDataSourceChangedEventArgsItemsAdded( context, eventArg ) );
            break;
          case DataSourceChangedAction.Remove:
            transformedEventArgs.AddRange( TransformDataSourceChangedEventArgsItemsRemoved( context, eventArg ) );
            break;
          case DataSourceChangedAction.ItemChanged:
            transformedEventArgs.AddRange( TransformDataSourceChangedEventArgsItemsChanged( context, eventArg ) );
            break;
          case DataSourceChangedAction.Replace:
            transformedEventArgs.AddRange( TransformDataSourceChangedEventArgsItemsReplaced( context, eventArg ) );
            break;
          case DataSourceChangedAction.Reset:
            transformedEventArgs.AddRange( TransformDataSourceChangedEventArgsItemsReset( context, eventArg ) );
            break;
          default:
            throw new NotSupportedException();
        }
      }
      
      return transformedEventArgs;
    }

    /// <summary>
    /// Keeps both count caches in step with one item change. newPath is the item as added and
    /// oldPath the item as removed; either may be null.
    /// </summary>
    private void UpdateCounts( DataSourceContext context, DataPath newPath, DataPath oldPath )
    {
			UpdateSubCounts( context, newPath, oldPath );
			UpdateSubGroupCounts( context, newPath, oldPath );
		}

		/// <summary>
		/// Adjusts cached item counts by one for every cached group that contains the added or
		/// removed item. The keys are copied first because entries are changed and removed inside
		/// the loop. For example, a cached count of 5 for group A becomes 6 when an item of A is
		/// added.
		/// </summary>
		private void UpdateSubCounts( DataSourceContext context, DataPath newPath, DataPath oldPath )
		{
			foreach( DataPath path in new List<DataPath>( m_subCountCache.Keys ) )
			{
				// When a removed item belongs to a group shallower than this cached path, the
				// cached count cannot be adjusted and is dropped.
				bool willRemoveIfOldPath = oldPath != null && oldPath.Depth < path.Depth;

				bool pathReferNewPath;
				bool pathMayReferOldPath;
				GetReferedPaths( context, path, newPath, oldPath, out pathReferNewPath, out pathMayReferOldPath );

				if( pathReferNewPath )
				{
					m_subCountCache[ path ] = m_subCountCache[ path ] + 1;
				}

				if( pathMayReferOldPath )
				{
					if( willRemoveIfOldPath )
					{
						m_subCountCache.Remove( path );
					}
					else
					{
						EstimateInt64 newCount = m_subCountCache[ path ] - 1;
						// A count that reaches zero means the group is gone, so the entry is
						// dropped.
						if( newCount.Value <= 0 )
						{
							m_subCountCache.Remove( path );
						}
						else
						{
							m_subCountCache[ path ] = newCount;
						}
					}
				}
			}
		}

		private void UpdateSubGroupCounts( DataSourceContext context, DataPath newPath, DataPath oldPath )
		{
			foreach( DataPath path in new List<DataPath>( m_subGroupCountsCache.Keys ) )
			{
				bool pathReferNewPath;
				bool pathMayReferOldPath;
				GetReferedPaths( context, path, newPath, oldPath, out pathReferNewPath, out pathMayReferOldPath );

				// Sub-group counts cannot be adjusted by one item, so any entry that may refer to
				// the changed item is dropped.
				if( pathReferNewPath || pathMayReferOldPath )
				{
					m_subGroupCountsCache.Remove( path );
				}
      }
    }

		/// <summary>
		/// Tests, level by level over the cached path, whether it matches the new item and the old
		/// item, using the helper's member values. Each flag starts true only when its path is
		/// given and is cleared by the first mismatch. A cached path deeper than the group names is
		/// an internal error.
		/// </summary>
		private void GetReferedPaths( DataSourceContext context, DataPath path, DataPath newPath, DataPath oldPath,
			out bool pathReferNewPath, out bool pathMayReferOldPath )
		{
			if( context == null )
				throw new ArgumentNullException( "null" );

			pathReferNewPath = newPath != null;
			pathMayReferOldPath = oldPath != null;

			IList<string> groupNames = context.GroupContext.GroupNames.ToList();
			if( groupNames.Count < path.Depth )
				throw new DataInternalException();

			for( int i = 0; i < path.Depth; i++ )
			{
				string groupName = groupNames[ i ];
				object groupValue = path[ i ].Data;

				if( pathReferNewPath )
				{
					object currentValue = m_groupHelper.GetMemberValue( context, groupName, newPath );
					pathReferNewPath = object.Equals( currentValue, groupValue );
				}

				// Only levels present on the old path are compared; deeper cached levels still
				// match.
				if( pathMayReferOldPath && ( i < oldPath.Depth ) )
				{
					object currentValue = m_groupHelper.GetMemberValue( context, groupName, oldPath );
					pathMayReferOldPath = object.Equals( currentValue, groupValue );
				}
			}
		}

    /// <summary>
    /// Counts are updated before the collapsed check, so a collapsed group whose count is now 1 has
    /// just gained its first item and shows up as an added group row. Other items inside collapsed
    /// groups raise no event.
    /// </summary>
    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsAdded(
      DataSourceContext context, DataSourceChangedEventArgs e )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( e.NewItems == null || e.NewItems.Count == 0 )
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      List<object> realNewPaths = new List<object>();

      foreach( DataPath newPath in e.NewItems.Cast<DataPath>() )
      {
        UpdateCounts( context, newPath, null );

        DataPath collapsedPath;
        long collapseGroupCount;
        if( this.TryGetCollapsedPathWithRealCount( context, newPath, out collapsedPath, out collapseGroupCount ) )
        {
          // An added item inside a collapsed group appears only when it made the group non-empty,
          // as the group's row.
          if( collapseGroupCount == 1 )
            realNewPaths.Add( collapsedPath );
        }
        else
        {
          realNewPaths.Add( newPath );
        }
      }

      if( realNewPaths.Count == 0 )
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      DataSourceChangedEventArgs result = new DataSourceChangedEventArgs(
        DataSourceChangedAction.Add, realNewPaths, null );

      return new DataSourceChangedEventArgs[] { result };
    }

    /// <summary>
    /// As with additions, counts are updated first, so a count of 0 means the collapsed group lost
    /// its last item and its row is removed.
    /// </summary>
    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsRemoved(
           DataSourceContext context, DataSourceChangedEventArgs e )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( e.OldItems == null || e.OldItems.Count == 0 )
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      List<Object> realOldPaths = new List<object>();

      foreach( DataPath oldPath in e.OldItems.Cast<DataPath>() )
      {
        UpdateCounts( context, null, oldPath );

        DataPath collapsedPath;
        long collapseGroupCount;
        if( this.TryGetCollapsedPathWithRealCount( context, oldPath, out collapsedPath, out collapseGroupCount ) )
        {
          // A removed item inside a collapsed group removes the group's row only when the group
          // became empty.
          if( collapseGroupCount == 0 )
            realOldPaths.Add( collapsedPath );
        }
        else
        {
          realOldPaths.Add( oldPath );
        }
      }

      if( realOldPaths.Count == 0 )
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      DataSourceChangedEventArgs result = new DataSourceChangedEventArgs(
        DataSourceChangedAction.Remove, null, realOldPaths );

      return new DataSourceChangedEventArgs[] { result };
    }

    /// <summary>
    /// Replacements are handled pair by pair, and each pair gives its own events.
    /// </summary>
    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsReplaced(
      DataSourceContext context, DataSourceChangedEventArgs e )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );
      
      // OldItems and NewItems are paired by index, so both must hold the same number of entries.
      if( e.OldItems.Count == 0 )
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      List<DataSourceChangedEventArgs> result = new List<DataSourceChangedEventArgs>();

      for( int i = 0, count = e.OldItems.Count; i < count; i++ )
      {
				DataPath oldPath = ( DataPath )e.OldItems[ i ];
				DataPath newPath = ( DataPath )e.NewItems[ i ];

				result.AddRange( this.TransformItemReplaced( context, oldPath, newPath ) );
      }

      return result;
    }

    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsReset(
      DataSourceContext context, DataSourceChangedEventArgs e )
    {
      // A reset invalidates item counts; the event itself passes on unchanged.
      this.m_subCountCache.Clear();
      this.m_subGroupCountsCache.Clear();

      return new DataSourceChangedEventArgs[] { e };
    }

    /// <summary>
    /// Sorts changed items three ways: grouping values unchanged; the item moves between groups at
    /// the same depth and is handled as a replace; or the old path was rebuilt to a different
    /// depth. The remaining plain changes are gathered into one ItemChanged event, added last.
    /// </summary>
    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsChanged(
      DataSourceContext context, DataSourceChangedEventArgs e )
    {
      if( e.ItemsChanged == null || e.ItemsChanged.Count == 0 )
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      DataSourceGroupContext groupContext = context.GroupContext;

      GroupLevelCollection groupCollections = groupContext.GroupCollections;

      List<ItemChangedDescription> lastEventItemsChanged = new List<ItemChangedDescription>();
      List<DataSourceChangedEventArgs> transformedEventArgs = new List<DataSourceChangedEventArgs>();

      foreach( ItemChangedDescription item in e.ItemsChanged )
      {
        DataPath path = ( DataPath )item.Item;
        // Rebuilt before the comparison, since only a changed grouped property can move the item.
        DataPath oldPath = ReCreateOldPath( context, item );

        // Grouping values unchanged: the change is reported only for items that are visible, not
        // hidden in a collapsed group.
        if( Object.Equals( oldPath, path ) )
        {
          if( !groupCollections.IsCollapsed( path ) )
            lastEventItemsChanged.Add( item );
          continue;
        }

        if( oldPath.Depth == path.Depth )
        {
          transformedEventArgs.AddRange( this.TransformItemChanged( context, oldPath, path ) );
          continue;
        }

        IEnumerable<DataSourceChangedEventArgs> transformedItem;
        if( !this.TryTransformIncompleteItemChanged( context, oldPath, path, out transformedItem ) )
        {
          lastEventItemsChanged.Add( item );
        }
        else
        {
          transformedEventArgs.AddRange( transformedItem );
        }
      }

      if( lastEventItemsChanged.Count > 0 )
        transformedEventArgs.Add( new DataSourceChangedEventArgs( lastEventItemsChanged ) );

      return transformedEventArgs;
    }

    /// <summary>
    /// Iterator method: the argument checks, the count update and the collapsed lookups run only
    /// when the sequence is enumerated, which callers do at once through AddRange. Neither side
    /// collapsed gives a plain replace. One side collapsed gives an add and a remove, with the
    /// group row added or removed when it just filled or emptied. Both collapsed in different
    /// groups adjust the two group rows; both in the same group give nothing.
    /// </summary>
    private IEnumerable<DataSourceChangedEventArgs> TransformItemReplaced(
      DataSourceContext context, DataPath oldItem, DataPath newItem )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( oldItem == null )
        throw new ArgumentNullException( "oldItem" );

      if( newItem == null )
        throw new ArgumentNullException( "newItem" );

      UpdateCounts( context, newItem, oldItem );

      DataPath oldCollapsedPath;
      long oldCollapsedGroupCount;
      bool isOldItemCollapsed = this.TryGetCollapsedPathWithRealCount( context, oldItem, out oldCollapsedPath, out oldCollapsedGroupCount );
      DataPath newCollapsedPath;
      long newCollapsedGroupCount;
      bool isNewItemCollapsed = this.TryGetCollapsedPathWithRealCount( context, newItem, out newCollapsedPath, out newCollapsedGroupCount );

      if( !isNewItemCollapsed && !isOldItemCollapsed )
      {
        yield return new DataSourceChangedEventArgs(
          DataSourceChangedAction.Replace, new DataPath[] { newItem }, new DataPath[] { oldItem } );
      }
      else if( !isNewItemCollapsed && isOldItemCollapsed == true )
      {
        if( oldCollapsedGroupCount == 0 )
        {
          yield return new DataSourceChangedEventArgs(
            DataSourceChangedAction.Remove, null, new DataPath[] { oldCollapsedPath } );
        }

        yield return new DataSourceChangedEventArgs(
          DataSourceChangedAction.Add, new DataPath[] { newItem }, null );
      }
      else if( isNewItemCollapsed && !isOldItemCollapsed )
      {
        if( newCollapsedGroupCount == 1 )
        {
          yield return new DataSourceChangedEventArgs(
            DataSourceChangedAction.Add, new DataPath[] { newCollapsedPath }, null );
        }

        yield return new DataSourceChangedEventArgs(
          DataSourceChangedAction.Remove, null, new DataPath[] { oldItem } );
      }
      else if( !object.Equals( oldCollapsedPath, newCollapsedPath ) )
      {
        if( oldCollapsedGroupCount == 0 )
        {
          yield return new DataSourceChangedEventArgs( DataSourceChangedAction.Remove,
            null, new DataPath[] { oldCollapsedPath } );
        }

        if( newCollapsedGroupCount == 1 )
        {
          yield return new DataSourceChangedEventArgs( DataSourceChangedAction.Add,
            new DataPath[] { newCollapsedPath }, null );
        }
      }
    }

    /// <summary>
    /// An item change between groups at the same depth is reported exactly like a replacement of
    /// the old path by the new one.
    /// </summary>
    private IEnumerable<DataSourceChangedEventArgs> TransformItemChanged(
      DataSourceContext context, DataPath oldItem, DataPath newItem )
    {
      return this.TransformItemReplaced( context, oldItem, newItem );
    }

    /// <summary>
    /// Handles a change whose old path was rebuilt to a different depth. Counts are updated in
    /// every case. False means the old item was not in a collapsed group, and the caller forwards
    /// the raw change. Otherwise the group row to add, the one to remove, or both are reported, add
    /// first.
    /// </summary>
    private bool TryTransformIncompleteItemChanged(
      DataSourceContext context, DataPath oldItem, DataPath newItem, out IEnumerable<DataSourceChangedEventArgs> eventArgs )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( oldItem == null )
        throw new ArgumentNullException( "oldItem" );

      if( newItem == null )
        throw new ArgumentNullException( "newItem" );

      eventArgs = null;

      UpdateCounts( context, newItem, oldItem );

      DataPath collapsedPath;
      long collapsedGroupCount;
      if( !this.TryGetCollapsedPathWithRealCount( context, oldItem, out collapsedPath, out collapsedGroupCount ) )
        return false;

      List<DataSourceChangedEventArgs> result = new List<DataSourceChangedEventArgs>();
      eventArgs = result;

      DataPath newPath;
      long newCount;
      bool isNewItemCollapsed = this.TryGetCollapsedPathWithRealCount( context, newItem, out newPath, out newCount );

      DataPath createGroup = null;
      DataPath removeGroup = null;
      if( !isNewItemCollapsed )
      {
        if( collapsedGroupCount == 0 )
        {
          removeGroup = collapsedPath;
        }
        createGroup = newItem;
      }
      else if( isNewItemCollapsed && object.Equals( collapsedPath, newPath ) )
      {
        if( newCount == 1 )
        {
          createGroup = newPath;
        }
      }
      else if( !object.Equals( collapsedPath, newPath ) )
      {
        if( collapsedGroupCount == 0 )
        {
          removeGroup = collapsedPath;
        }
        if( newCount == 1 )
        {
          createGroup = newPath;
        }
      }

      if( createGroup != null )
      {
        result.Add( new DataSourceChangedEventArgs(
          DataSourceChangedAction.Add, new DataPath[] { createGroup }, null ) );
      }

      if( removeGroup != null )
      {
        result.Add( new DataSourceChangedEventArgs(
          DataSourceChangedAction.Remove, null, new DataPath[] { removeGroup } ) );
      }

      return true;
    }

    /// <summary>
    /// Rebuilds the item's path as it was before the change. If no grouped property changed, the
    /// current path is returned; otherwise CachedPathProvider is tried, then old values are taken
    /// level by level from the changed properties. With two group levels, old values for both and a
    /// current path of depth 3, the result is the two old values plus the item. If only the second
    /// level changed, the path stops before the first level.
    /// </summary>
    private DataPath ReCreateOldPath( DataSourceContext context, ItemChangedDescription itemChangedInfo )
    {
      string[] groupNames = context.GroupContext.GroupNames.ToArray();

      // Check if the data fits the groups
      bool anyChangedGroupedProperty = false;
      foreach( PropertyChangedDescription pcd in itemChangedInfo.ChangedProperties )
      {
        if( groupNames.Contains( pcd.PropertyName ) )
        {
          anyChangedGroupedProperty = true;
          break;
        }
      }

      DataPath itemPath = ( DataPath )itemChangedInfo.Item;
      if( !anyChangedGroupedProperty )
      {
        return itemPath;
      }

      // Calculating the old path is easy enough if there is a access to the original object.
			Func<DataSourceContext, DataPath, DataPath> cachedPathProvider = this.CachedPathProvider;
			if( cachedPathProvider != null )
			{
				DataPath cachedPath = cachedPathProvider( context, itemPath );

				// A cached path is used only when its depth differs from the current path.
				if( ( cachedPath != null ) && ( cachedPath.Depth != itemPath.Depth ) )
					return cachedPath;
			}

			// Otherwhise, pick it from the ItemsChanged
      DataItem[] oldItemDataArray = new DataItem[ itemPath.Depth ];

      int groupLevel = 0;

      for( int index = 0; index < groupNames.Length; index++ )
      {
        string groupName = groupNames[ index ];

        object itemChangedOldValue = null;
        bool anyPropertyChangedForGroupName = false;

        foreach( PropertyChangedDescription propertyChangedDescription in itemChangedInfo.ChangedProperties )
        {
          if( propertyChangedDescription.PropertyName == groupName )
          {
            itemChangedOldValue = propertyChangedDescription.OldValue;
            anyPropertyChangedForGroupName = ( itemChangedOldValue != PropertyChangedDescription.UnsetValue );

            break;
          }
        }

        // Old values are rebuilt only as long as each grouped property reports one; the path stops
        // at the first level without it.
        if( !anyPropertyChangedForGroupName )
          break;

        oldItemDataArray[ index ] = new GroupDataItem( itemChangedOldValue );
        groupLevel = index + 1;
      }

      // All group levels known and the path has one more level, so the item itself is appended to
      // complete the old path.
      if( ( ( groupLevel == groupNames.Length ) ) && ( groupLevel == ( itemPath.Depth - 1 ) ) )
      {
        oldItemDataArray[ groupLevel ] = itemPath[ groupLevel ];
        groupLevel++;
      }

      return new DataPath( oldItemDataArray, groupLevel );
    }

    /// <summary>
    /// Finds the collapsed group that hides a path, together with that group's item count. Returns
    /// true when an enclosing level is collapsed; collapsedPath is then the collapsed ancestor, or
    /// the path itself when the collapsed depth reaches it. The count comes from the cache, or is
    /// queried synchronously under the Query policy on a fully synchronized source; it stays -1
    /// when unknown.
    /// </summary>
    private bool TryGetCollapsedPathWithRealCount(
      DataSourceContext context, DataPath dataPath, out DataPath collapsedPath, out long collapsedCount )
    {
      collapsedPath = null;
      collapsedCount = -1;

      DataSourceGroupContext groupContext = context.GroupContext;

      int dataPathDepth = groupContext.GroupCollections.GetCollapsedDepth( dataPath );
      if( dataPathDepth > 0 )
      {
        collapsedPath = ( dataPathDepth < dataPath.Depth ) ?
          dataPath.CreateAncestorPath( dataPathDepth ) : dataPath;

				EstimateInt64 collapsedCount2 = this.TryGetSubCount( groupContext, collapsedPath );

				// With the Query policy and a fully synchronized source, the count is fetched
				// synchronously.
				if( ( collapsedCount2 == null ) && ( context.GroupContext.GroupCountPolicy == GroupCountPolicy.Query ) && IsFullySynchronized )
				{
					collapsedCount2 = EndGroupItemCount( BeginGroupItemCount( context, collapsedPath, null, null ) );
				}

				// An estimated count leaves collapsedCount at -1, so callers' checks against 0 and
				// 1 do not fire.
				if( ( collapsedCount2 != null ) && !collapsedCount2.IsEstimate )
					collapsedCount = collapsedCount2.Value;
      }

      return ( collapsedPath != null );
    }

    #endregion DataSourceChange Methods

    #region Conversion Methods

    /// <summary>
    /// The flag is set before the base disposes, so callbacks that complete afterwards end their
    /// chains with null.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      m_disposed = true;
      base.Dispose( disposing );
    }

    /// <summary>
    /// Path conversions are handed to the group helper.
    /// </summary>
    protected override DataPath Convert( DataSourceContext context, DataPath value )
    {
      return m_groupHelper.Convert( context, value );
    }

    protected override DataPath ConvertBack( DataSourceContext context, DataPath value )
    {
      return m_groupHelper.ConvertBack( context, value );
    }

    #endregion Conversion Methods

    #region Static Methods

    /// <summary>
    /// True when the grouped view can differ from the child row for row, meaning some group is
    /// collapsed or some header or footer exists.
    /// </summary>
    internal static bool AddOrRemoveItems( DataSourceGroupContext context )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      return ( context.AnyCollapsedGroup || context.AnyHeaderFooter );
    }

		/// <summary>
		/// Finds the first header or footer item from the root and returns the prefix ending at it;
		/// for example [A, header, x] gives [A, header]. Returns null when the path has none.
		/// </summary>
		private static DataPath GetHeaderPath( DataPath path )
		{
			DataPath result = null;
			for( int i = 0; i < path.Depth; i++ )
			{
				if( path[ i ] is HeaderFooterDataItem )
				{
					result = path.CreateAncestorOrSamePath( i + 1 );
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads where a fetch starts, in grouping terms. A start inside a header or footer block
		/// keeps that row only without a move; with a move it becomes the owning group, side After
		/// when moving forward from a footer and Before when moving backward from a header. A
		/// group-level start without a side gets Before going forward and After going backward. A
		/// start inside a collapsed group becomes that group row, stepped past in the move
		/// direction.
		/// </summary>
		private static void ExtractFetchSourcePath( JumpMoveAndFetchParameters parameters,
			out DataPath completeHeaderPath, out DataPath startingPath, out StartPosition? startPosition )
		{
			DataSourceGroupContext groupContext = parameters.Context.GroupContext;
			SourcePosition sp = parameters.SourcePosition;
			startingPath = null;
			startPosition = null;
			completeHeaderPath = null;

			ItemPosition ip = sp as ItemPosition;
			if( ip != null )
			{
				startingPath = ( DataPath )ip.Item;

				DataPath headerPath = GetHeaderPath( startingPath );

				if( headerPath != null )
				{
					HeaderFooterDataItem hfItem = ( HeaderFooterDataItem )headerPath.LastChild;
					completeHeaderPath = startingPath;
					startingPath = headerPath.ParentPath;

					if( parameters.ExpectedMoveCount != 0 )
					{
						completeHeaderPath = null;

						if( ( parameters.ExpectedMoveCount < 0 ) == hfItem.IsHeader )
						{
							startPosition = ( parameters.ExpectedMoveCount > 0 ) ?
								StartPosition.After : StartPosition.Before;
						}
					}
				}

				// A group-level start without explicit side is placed before the group when going
				// forward and after when going backward.
				if( !startPosition.HasValue && startingPath.Depth <= groupContext.GroupDescriptions.Count )
				{
					startPosition = DataUtils.IsQueryingForward( parameters.ExpectedMoveCount, parameters.ExpectedFetchCount ) ?
						StartPosition.Before : StartPosition.After;
				}
			}
			else
			{
				SortPosition sortp = sp as SortPosition;
				if( sortp != null )
				{
					CreatePathFromSortPosition( groupContext, sortp, out startingPath, out startPosition );
				}
			}

			if( ( startingPath != null ) && ( parameters.ExpectedMoveCount != 0 ) )
			{
				int itemCollapsedDepth = groupContext.GroupCollections.GetCollapsedDepth( startingPath );

				// A start inside a collapsed group moves to the group row, then steps past it in
				// the move direction.
				if( itemCollapsedDepth > 0 )
				{
					completeHeaderPath = null;
					startingPath = startingPath.CreateAncestorOrSamePath( itemCollapsedDepth );
					startPosition = ( parameters.ExpectedMoveCount > 0 ) ?
						StartPosition.After : StartPosition.Before;
				}
			}
		}

    /// <summary>
    /// Replaces the source position with a sort position when ExtractFetchSourcePath found a side.
    /// The new position uses the complete sort order, the data values along the start path and that
    /// side. For example, a start on group row [A] going forward becomes a position Before the
    /// values [A].
    /// </summary>
    private static JumpMoveAndFetchParameters OptimizeParameters( JumpMoveAndFetchParameters parameters )
    {
      DataPath startingPath = null;
      StartPosition? startPosition = null;
			DataPath completeHeaderPath;
			ExtractFetchSourcePath( parameters, out completeHeaderPath, out startingPath, out startPosition );

			if( startPosition != null )
      {
        List<SortDescription> sortOrder = parameters.Context.GetCurrentCompleteSortOrder().ToList();

				SourcePosition newSp = new SortPosition(
					sortOrder, startingPath.Path.Select( item => item.Data ).ToList(), startPosition.Value );

				parameters = parameters.CreateWithNewSourcePosition( newSp );
      }

      return parameters;
    }

    /// <summary>
    /// Builds a sort position with side Before on the group columns of a path. Values stop at the
    /// first group the helper cannot read, so a root path gives no values. reverse flips each
    /// column's direction.
    /// </summary>
    private static SortPosition GetGroupPosition( DataSourceContext context, IContextualGroupDataHelper groupHelper, DataPath dataPath, bool reverse )
    {
      if( groupHelper == null )
        throw new ArgumentNullException( "groupHelper" );

			string[] groupNames = context.GroupContext.GroupNames.ToArray();
			int groupCount = groupNames.Length;

			IEnumerable<SortDescription> sortCriterias = context.GetCurrentSortOrder().Take( groupCount );

			if( reverse )
        sortCriterias = sortCriterias.Select( so => new SortDescription( so.PropertyName,
          ( so.Direction == ListSortDirection.Ascending ) ? ListSortDirection.Descending : ListSortDirection.Ascending ) );

			List<SortDescription> sortCriteriaList = sortCriterias.ToList();
			List<object> sortValues = new List<object>( groupCount );

      if( dataPath.Depth > 0 )
      {
        object value;
        foreach( string groupName in groupNames )
        {
          if( !groupHelper.TryGetMemberValue( context, groupName, dataPath, out value ) )
            break;

          sortValues.Add( value );
        }
      }

			return new SortPosition( sortCriteriaList, sortValues, StartPosition.Before );
    }

    /// <summary>
    /// Turns a sort position into a group path no deeper than the group count. For example, with 2
    /// group levels, 2 sort values give a 2-level path with the position's side, while 3 values
    /// give a 2-level path and no side.
    /// </summary>
    private static void CreatePathFromSortPosition(
      DataSourceGroupContext context, SortPosition sortPosition,
      out DataPath path, out StartPosition? startPosition )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );
      if( sortPosition == null )
        throw new ArgumentNullException( "sortPosition" );

			int sortValuesCount = sortPosition.SortValues.Count;
			int groupCount = Math.Min( sortValuesCount, context.GroupDescriptions.Count );

      DataItem[] dataItemArray = new DataItem[ groupCount ];
      for( int i = 0; i < groupCount; i++ )
      {
        dataItemArray[ i ] = new GroupDataItem( sortPosition.SortValues[ i ] );
      }

      // The side is kept only when the sort values cover exactly the group levels; more values
      // point inside a group.
      startPosition = ( groupCount != sortValuesCount ) ? null :
        ( StartPosition? )sortPosition.StartPosition;

      path = new DataPath( dataItemArray );
    }

    /// <summary>
    /// Builds the final result of a core call from the gathered rows and the child's last block,
    /// then resolves the offset and total through BeginResolveCountValues. If rows were fetched,
    /// the requested move counts as done; if none were, the child's move count and a null row list
    /// are reported. The result is true only when the request was filled, with the end position on
    /// the last emitted row.
    /// </summary>
    private DependentCallResult CompleteOperation(
      GroupAsyncResult groupAsyncResult, ChildResultEnumerator childResultEnumerator )
    {
      // Completion with rows still pending while the child has items left would drop rows, so it
      // is treated as an internal error.
      if( childResultEnumerator.HasCurrent && ( groupAsyncResult.RemainingFetchCount != 0 ) )
        throw new DataInternalException();

      // The current row's offset, or the block's end offset when the block is used up.
      RelativeOffset endPositionOffset = childResultEnumerator.CurrentItemPositionOffset;
      EstimateInt64 remainingFetchCount = null;
      DataPath endPositionItem;
      EstimateInt64 totalCount = childResultEnumerator.ChildResult.TotalCount;
      bool result;
      long? actualMoveCount; 
      ICollection<DataPath> fetchedItems;
      SourcePosition endPosition;

      if( !childResultEnumerator.HasCurrent )
        endPositionItem = null;
      else
        endPositionItem = childResultEnumerator.Current;

      if( groupAsyncResult.CumulativeFetch.Count > 0 )
      {
        actualMoveCount = groupAsyncResult.ExpectedMoveCount;
        fetchedItems = groupAsyncResult.CumulativeFetch;
      }
      else
      {
        actualMoveCount = childResultEnumerator.ChildResult.ActualMoveCount;
        fetchedItems = null;
      }

      if( groupAsyncResult.RemainingFetchCount == 0 )
      {
        result = true;
        endPosition = new ItemPosition( groupAsyncResult.CumulativeFetch.Last() );
        // Extent minus rows already taken gives how many rows lay beyond the end; with no end
        // item, one more step was reached past it.
        remainingFetchCount = groupAsyncResult.CumulativeFetchExtent - groupAsyncResult.CumulativeFetchCount;

        // For example, an extent of 7 with 5 rows taken forward leaves 2 rows beyond the end; with
        // no end item, 3.
        if( endPositionItem == null )
          remainingFetchCount += groupAsyncResult.GetFetchUnit();
      }
      else
      {
        result = false;
        // An unfilled request reports the child's end position and no rows beyond it.
        endPosition = childResultEnumerator.ChildResult.EndPositionObject;
        remainingFetchCount = 0;
      }

			int endPositionDirection;

			// If we have fetched items use upcoming direction to compute position offset
      if( fetchedItems != null )
        endPositionDirection = groupAsyncResult.GetFetchUnit();

      else if( groupAsyncResult.SourcePosition.IsOutOfBound && groupAsyncResult.ExpectedMoveCount == 0 )
        endPositionDirection = groupAsyncResult.SourcePosition.IsBeforeFirst ? -1 : 1;

      else if( groupAsyncResult.ExpectedMoveCount != 0 )
        endPositionDirection = groupAsyncResult.GetMoveUnit();

      else
        endPositionDirection = groupAsyncResult.GetFetchUnit();

			// The resolved values replace the child's offset and total in the returned result; a
			// null resolution after disposal ends the chain with null.
			DependentCall resolveCountDependentCall = new DependentCall(
				( cb, st ) => BeginResolveCountValues(
					groupAsyncResult.Context, endPositionDirection, remainingFetchCount,
					endPositionItem, endPositionOffset, totalCount, cb, st ),
				( par, iar ) =>
				{
					Tuple<RelativeOffset, EstimateInt64> resolvedCount = EndResolveCountValues( iar );
					if( m_disposed || resolvedCount == null )
						return new DependentCallResult( null );

					return new DependentCallResult( new JumpMoveAndFetchResult<DataPath>( groupAsyncResult,
						actualMoveCount, fetchedItems, result, endPosition, resolvedCount.Item1, resolvedCount.Item2 ) );
				} );

			return new DependentCallResult( null, resolveCountDependentCall );
    }

    #endregion Static Methods

		#endregion Methods
	}
}
