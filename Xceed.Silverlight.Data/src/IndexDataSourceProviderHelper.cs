/*
 * Serves index-based paging, item counts, group counts and statistics over a data source by
 * turning each request into calls on the abstract Begin/End query methods that subclasses
 * implement. Each internal Begin method builds a QueryContext and rewrites its parameters: the
 * index-key sort pseudo-property becomes the default sort order and, when only the reversed sort
 * is supported, sort directions and jump positions are flipped. It then queues DependentCall steps
 * on an AsyncResult in dependency order, so that earlier steps fill the shared context (source
 * size, start index, group size and group start) before later steps read it. Backward queries
 * count positions down from the start index and map skip and take back to ascending ranges before
 * data is requested.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Xceed.Silverlight.Data
{
  internal abstract class IndexDataSourceProviderHelper
  {
    #region Constants
    /// <summary>
    /// Sort and filter member name that stands for the item index: ConvertToDefaultSortRequest
    /// replaces it with the default sort order, and a filter that mentions it makes
    /// ConvertQueryParameters throw DataInternalException.
    /// </summary>
    private const string IndexKeyPropertyName = "#@@_INDEX_KEY_@@#";

    /// <summary>
    /// Per-operation identifiers given to AsyncResult and checked by ValidateCallEnd in the
    /// matching end lambda, so each end step only accepts the result created by its own begin step.
    /// </summary>
    private static readonly Guid EmptyCallId = DataUtils.CreateCallId();
    private static readonly Guid GetDataCallId = DataUtils.CreateCallId();
    private static readonly Guid GetFixedGroupCountCallId = DataUtils.CreateCallId();
    private static readonly Guid GetGroupCountCallId = DataUtils.CreateCallId();
    private static readonly Guid GetGroupCountsCallId = DataUtils.CreateCallId();
    private static readonly Guid GetGroupCountGroupStartIndexCallId = DataUtils.CreateCallId();
    private static readonly Guid GetGroupSizeCallId = DataUtils.CreateCallId();
    private static readonly Guid GetItemsCallId = DataUtils.CreateCallId();
    private static readonly Guid GetItemsCountCallId = DataUtils.CreateCallId();
    private static readonly Guid GetSizeCallId = DataUtils.CreateCallId();
    private static readonly Guid GetStartIndexCallId = DataUtils.CreateCallId();
    private static readonly Guid GetStatValueCallId = DataUtils.CreateCallId();
    #endregion Constants

    #region Private Classes
    /// <summary>
    /// Mutable state shared by the steps of one query: size steps fill DataSourceSize, positioning
    /// steps set StartIndex and TargetDeleted, and the final data or count step reads them.
    /// IsQueryingForward defaults to true and each Begin method overwrites it from the sort
    /// request.
    /// </summary>
    private class QueryContext
    {
      #region Fields
      #endregion Fields

      #region Constructors
      internal QueryContext()
      {
        this.IsQueryingForward = true;
      }
      #endregion Constructors

      #region Properties
      /// <summary>
      /// Null until a count query has run; GetSize reuses a value already present here instead of
      /// querying again.
      /// </summary>
      internal long? DataSourceSize { get; set; }
      /// <summary>
      /// Index, in the converted sort order, from which data or counts are taken; in backward mode
      /// it is the highest index to include and positions count down from it.
      /// </summary>
      internal long StartIndex { get; set; }
      /// <summary>
      /// Set when the jump target item is deleted or a find returns no exact match; GetData then
      /// absorbs one unit of skip because StartIndex already names the item that follows.
      /// </summary>
      internal bool TargetDeleted { get; set; }
      /// <summary>
      /// False when the source can only sort in the reverse of the requested order, so indices are
      /// walked downward.
      /// </summary>
      internal bool IsQueryingForward { get; set; }
      #endregion Properties
    }

    /// <summary>
    /// Adds the size and first index of the group chosen by a FilterGroupRequest, for
    /// BeginGetGroupCount. GroupExists starts true and is cleared when the group size is zero or
    /// the group's find has no match.
    /// </summary>
    private class GroupCountQueryContext: QueryContext
    {
      #region Constructors
      internal GroupCountQueryContext()
      {
        this.GroupExists = true;
      }
      #endregion Constructors

      #region Properties
      /// <summary>
      /// Stays null when no FilterGroupRequest was given; GetGroupCount then bounds its range by
      /// DataSourceSize instead.
      /// </summary>
      internal long? GroupSize { get; set; }
      internal long GroupStartIndex { get; set; }
      internal bool GroupExists { get; set; }
      #endregion Properties
    }

    /// <summary>
    /// Walks a filter expression tree and reports whether any leaf FilterExpression names the
    /// index-key property. The walk runs lazily on the first read of Result and is cached through
    /// m_hasRun; once a match is found, And, Or and Not nodes stop descending.
    /// </summary>
    private class IndexKeyUsageVisitor: FilterExpressionVisitor
    {
      #region Fields
      private bool m_result;
      private bool m_hasRun;
      #endregion Fields

      #region Constructors
      internal IndexKeyUsageVisitor(FilterExpressionBase expression) : base(expression) { }
      #endregion Constructors

      #region Properties
      internal bool Result
      {
        get
        {
          if( !m_hasRun )
          {
            this.Visit();
            m_hasRun = true;
          }
          return m_result;
        }
      }
      #endregion Properties

      #region Methods

      #region Protected
      protected override void Initialize()
      {
        m_result = false;
        base.Initialize();
      }

      protected internal override void Visit(FilterExpression expression)
      {
        // Accumulates with |= so that a later leaf that does not match cannot clear an earlier
        // match.
        m_result |= expression.MemberName == IndexKeyPropertyName;
      }

      protected internal override void Visit(AndFilterExpression expression)
      {
        // And and Or share the operator handling below, which stops at the first matching child.
        this.Visit( (FilterExpressionOperator)expression );
      }

      protected internal override void Visit(OrFilterExpression expression)
      {
        this.Visit( (FilterExpressionOperator)expression );
      }

      protected internal override void Visit(NotFilterExpression expression)
      {
        if( !m_result )
        {
          base.Visit( expression.ChildExpression );
        }
      }
      #endregion Protected

      #region Private
      /// <summary>
      /// Returns without visiting when a match is already known, and breaks between children as
      /// soon as one child sets the result.
      /// </summary>
      private void Visit(FilterExpressionOperator expression)
      {
        if( !m_result )
        {
          foreach( FilterExpressionBase child in expression.ChildExpressions )
          {
            if( m_result )
              break;

            base.Visit( child );
          }
        }
      }
      #endregion Private

      #endregion Methods
    }
    #endregion Private Classes

    #region Fields
    /// <summary>
    /// Copied to a list at construction and substituted wherever a sort description names the
    /// index-key property.
    /// </summary>
    private ICollection<SortDescription> m_defaultSortOrder;
    /// <summary>
    /// Reusable step that completes synchronously with a null result; used as a placeholder where a
    /// chain needs no work, such as a forward start index of zero.
    /// </summary>
    private DependentCall m_emptyDependentCall;
    #endregion Fields

    #region Constructors
    internal IndexDataSourceProviderHelper(IEnumerable<SortDescription> defaultSortOrder)
    {
      // A null default order becomes an empty list, so an index-key sort then expands to no sort
      // descriptions at all.
      m_defaultSortOrder = ( defaultSortOrder != null ) ? defaultSortOrder.ToList() : new List<SortDescription>( 0 );

      m_emptyDependentCall = new DependentCall( (cb, st) =>
      {
        AsyncResult result = new AsyncResult( EmptyCallId, cb, st );
        result.StartSync( null );
        return result;
      }, (par, iar) =>
      {
        iar.ValidateCallEnd( EmptyCallId );
        return new DependentCallResult( iar.GetCallResult<object>() );
      } );
    }
    #endregion Constructors

    #region Properties
    /// <summary>
    /// Subclasses that implement BeginFindQuery and EndFindQuery return true here; without it, a
    /// jump with no IndexKey value and a group-filtered group count both throw
    /// DataInternalException.
    /// </summary>
    protected virtual bool CanFind
    {
      get { return false; }
    }
    private ICollection<SortDescription> DefaultSortOrder
    {
      get { return m_defaultSortOrder; }
    }
    private DependentCall EmptyDependentCall
    {
      get { return m_emptyDependentCall; }
    }
    #endregion Properties

    #region Methods

    #region Protected
    protected virtual IAsyncResult BeginFindQuery(FindQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      throw new NotSupportedException();
    }

    protected virtual FindQueryResult EndFindQuery(IAsyncResult asyncResult)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Reports whether the source can sort in the given order; IsQueryingForward tries the
    /// requested order, then its full reversal, and throws when neither is supported.
    /// </summary>
    protected abstract bool CanSortBy(IEnumerable<SortDescription> sortOrder);
    protected abstract IAsyncResult BeginCountQuery(CountQueryParameters queryParameters, AsyncCallback callback, object state);
    protected abstract CountQueryResult EndCountQuery(IAsyncResult asyncResult);
    protected abstract IAsyncResult BeginDataQuery(DataQueryParameters queryParameters, AsyncCallback callback, object state);
    protected abstract DataQueryResult EndDataQuery(IAsyncResult asyncResult);
    protected abstract IAsyncResult BeginGroupCountQuery(GroupCountQueryParameters queryParameters, AsyncCallback callback, object state);
    protected abstract GroupCountQueryResult EndGroupCountQuery(IAsyncResult asyncResult);
    protected abstract IAsyncResult BeginStatQuery(StatQueryParameters queryParameters, AsyncCallback callback, object state);
    protected abstract StatQueryResult EndStatQuery(IAsyncResult asyncResult);
    #endregion Protected

    #region Internal
    /// <summary>
    /// Counts the items from the start position to the end in the query direction. Without a jump,
    /// StartIndex stays at its default of zero, so a forward count equals the source size.
    /// </summary>
    internal IAsyncResult BeginGetItemsCount(CountQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      QueryContext context = new QueryContext();
      context.IsQueryingForward = this.IsQueryingForward( queryParameters.Sort );

      CountQueryParameters newQueryParameters = this.ConvertQueryParameters( queryParameters );

      SortRequest sortRequest = newQueryParameters.Sort;
      FilterRequest filterRequest = newQueryParameters.Filter;
      FilterGroupRequest filterGroupRequest = newQueryParameters.FilterGroup;
      JumpRequest jumpRequest = newQueryParameters.Jump;

      AsyncResult result = new AsyncResult( GetItemsCountCallId, callback, state );
      // GetItemsCount reads DataSourceSize for forward counts, so the size step must come first; a
      // backward count with a jump only needs the start index and skips the size query.
      if( context.IsQueryingForward || ( jumpRequest == null ) )
      {
        result.AddDependentCall( this.GetDataSourceSize( sortRequest, filterRequest, filterGroupRequest, context ) );
      }
      if( jumpRequest != null )
        result.AddDependentCall( this.FindGroupStartIndex( jumpRequest, sortRequest, filterRequest, context ) );
      // Queued last because it reads StartIndex and DataSourceSize written by the steps queued
      // before it.
      result.AddDependentCall( GetItemsCount( context ) );
      result.Start();
      return result;
    }

    internal CountQueryResult EndGetItemsCount(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd( GetItemsCountCallId );
      return asyncResult.GetCallResult<CountQueryResult>();
    }

    /// <summary>
    /// Fetches a page of items. One positioning step first sets context.StartIndex from an item
    /// jump, a value jump or the natural start. GetData then applies skip and take relative to that
    /// index and requests the data.
    /// </summary>
    internal IAsyncResult BeginGetItems(DataQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      QueryContext context = new QueryContext();
      context.IsQueryingForward = this.IsQueryingForward( queryParameters.Sort );

      DataQueryParameters newQueryParameters = this.ConvertQueryParameters( queryParameters );

      AsyncResult result = new AsyncResult( GetItemsCallId, callback, state );
      SortRequest sortRequest = newQueryParameters.Sort;
      FilterRequest filterRequest = newQueryParameters.Filter;
      ItemJumpRequest itemJumpRequest = newQueryParameters.ItemJump;
      JumpRequest jumpRequest = newQueryParameters.Jump;
      SkipRequest skipRequest = newQueryParameters.Skip;
      TakeRequest takeRequest = newQueryParameters.Take;

      // An item jump takes priority over a value jump; the converted parameters carry both, but
      // only one positioning step is queued.
      if( itemJumpRequest != null )
      {
        result.AddDependentCall( this.GetItemStartIndex( itemJumpRequest, sortRequest, filterRequest, context ) );
      }
      else if( jumpRequest != null )
      {
        result.AddDependentCall( this.FindGroupStartIndex( jumpRequest, sortRequest, filterRequest, context ) );
      }
      else
      {
        result.AddDependentCall( this.GetStartIndex( sortRequest, filterRequest, context ) );
      }

      result.AddDependentCall( this.GetData( newQueryParameters, context ) );

      result.Start();
      return result;
    }

    internal DataQueryResult EndGetItems(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd( GetItemsCallId );
      return asyncResult.GetCallResult<DataQueryResult>();
    }

    /// <summary>
    /// Counts distinct group values at each sort level over the items from the start position
    /// onward, or downward when querying backward, optionally limited to the group selected by
    /// FilterGroup. The group size step is queued before the group's find step, so a zero size
    /// marks GroupExists false and the find completes without querying.
    /// </summary>
    internal IAsyncResult BeginGetGroupCount(GroupCountQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      GroupCountQueryContext context = new GroupCountQueryContext();
      context.IsQueryingForward = this.IsQueryingForward( queryParameters.Sort );

      GroupCountQueryParameters newQueryParameters = this.ConvertQueryParameters( queryParameters );

      AsyncResult result = new AsyncResult( GetGroupCountCallId, callback, state );
      SortRequest sortRequest = newQueryParameters.Sort;
      FilterRequest filterRequest = newQueryParameters.Filter;
      FilterGroupRequest filterGroupRequest = newQueryParameters.FilterGroup;
      JumpRequest jumpRequest = newQueryParameters.Jump;
      if( context.IsQueryingForward || ( jumpRequest == null ) )
      {
        // No FilterGroupRequest is passed, so DataSourceSize holds the size of the whole filtered
        // source rather than one group.
        result.AddDependentCall( this.GetDataSourceSize( sortRequest, filterRequest, null, context ) );
      }
      if( filterGroupRequest != null )
      {
        result.AddDependentCall( this.GetGroupSize( sortRequest, filterRequest, filterGroupRequest, context ) );
        result.AddDependentCall( this.FindGroupCountGroupStartIndex( filterGroupRequest, sortRequest, filterRequest, context ) );
      }

      if( jumpRequest != null )
      {
        result.AddDependentCall( this.FindGroupStartIndex( jumpRequest, sortRequest, filterRequest, context ) );
      }
      else
      {
        result.AddDependentCall( this.GetStartIndex( sortRequest, filterRequest, context ) );
      }

      // Reads StartIndex, GroupSize, GroupStartIndex and GroupExists, all set by the steps queued
      // before it.
      result.AddDependentCall( GetGroupCount( sortRequest, filterRequest, context ) );

      result.Start();
      return result;
    }

    internal GroupCountQueryResult EndGetGroupCount(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd( GetGroupCountCallId );
      return asyncResult.GetCallResult<GroupCountQueryResult>();
    }

    /// <summary>
    /// Statistics need no positioning, so the converted parameters go straight to BeginStatQuery as
    /// a single step.
    /// </summary>
    internal IAsyncResult BeginGetStatValue(StatQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      StatQueryParameters newQueryParameters = this.ConvertQueryParameters( queryParameters );

      AsyncResult result = new AsyncResult( GetStatValueCallId, callback, state );
      result.AddDependentCall( ( cb, st ) =>
      {
        return this.BeginStatQuery( newQueryParameters, cb, st );
      }, ( par, iar ) =>
      {
        return new DependentCallResult( this.EndStatQuery( iar ) );
      } );
      result.Start();
      return result;
    }

    internal StatQueryResult EndGetStatValue(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd( GetStatValueCallId );
      return asyncResult.GetCallResult<StatQueryResult>();
    }
    #endregion Internal

    #region Private
    /// <summary>
    /// Turns the request's skip and take into an absolute index range around context.StartIndex.
    /// The range is computed inside the step, so it sees the start index set by the earlier
    /// positioning step. An empty range or one with a negative start produces an out-of-bound
    /// result without a data query.
    /// </summary>
    private DependentCall GetData(DataQueryParameters queryParameters, QueryContext context)
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      return new DependentCall( ( cb, st ) =>
      {
        long skipCount = ( queryParameters.Skip != null ) ? queryParameters.Skip.Count : 0;
        // StartIndex already refers to the item after the missing target, so one unit of skip is
        // absorbed: with a skip of 1 the range starts at StartIndex itself.
        if( ( context.TargetDeleted ) && ( skipCount > 0 ) )
          --skipCount;

        int? takeCount = null;
        if( queryParameters.Take != null )
        {
          takeCount = queryParameters.Take.Count;
        }
        long targetIndex = context.StartIndex;
        long startIndex;
        int? length;
        // Forward example: target 10, skip 5, take 20 gives start 15 and length 20. Backward
        // example: target 10, skip 2, take 5 makes index 8 the last item, giving start 4 and
        // length 5.
        GetIndexRange( targetIndex, skipCount, takeCount, context.IsQueryingForward, out startIndex, out length );

        AsyncResult result = new AsyncResult( GetDataCallId, cb, st );
        // A null length means no take was given and the read goes to the end; only an explicit
        // zero length or a negative start is treated as out of bound.
        if( ( startIndex >= 0 ) && ( length != 0 ) )
        {
          SortRequest sortRequest = queryParameters.Sort;
          FilterRequest filterRequest = queryParameters.Filter;
          // Queued before the fetch because the fetch falls back to DataSourceSize when the source
          // reports no TotalCount; GetSize does not query again if the size is already known.
          result.AddDependentCall( this.GetDataSourceSize( sortRequest, filterRequest, null, context ) );
          result.AddDependentCall( this.GetData( sortRequest, filterRequest, targetIndex, startIndex, length, context ) );
        }
        else
        {
          result.AddDependentCall( this.GetDataOutOfBound( context ) );
        }
        result.Start();

        return result;
      }, ( par, iar ) =>
      {
        iar.ValidateCallEnd( GetDataCallId );
        return new DependentCallResult( iar.GetCallResult<DataQueryResult>() );
      } );
    }

    /// <summary>
    /// Requests the items from startIndex for length items in the converted sort order and wraps
    /// each one in an IndexDataObject. Each wrapper carries the item's absolute index and a
    /// DataQueryContext describing the sort, filter and size, which IsIndexKeyValid later checks.
    /// The result also reports indexForward, the number of items from the target onward in the
    /// query direction.
    /// </summary>
    private DependentCall GetData(SortRequest sortRequest, FilterRequest filterRequest, long targetIndex, long startIndex, int? length, QueryContext context)
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      return new DependentCall( ( cb, st ) =>
      {
        // A zero start sends no skip and a null length sends no take, so the source returns
        // everything from startIndex onward.
        SkipRequest skipRequest = ( startIndex > 0 ) ? new SkipRequest( startIndex ) : null;
        TakeRequest takeRequest = ( length.HasValue ) ? new TakeRequest( length.Value ) : null;

        DataQueryParameters dataQueryParameters = new DataQueryParameters( takeRequest, skipRequest, sortRequest, filterRequest, null, null );
        return this.BeginDataQuery( dataQueryParameters, cb, st );
      }, ( par, iar ) =>
      {
        DataQueryResult queryResult = EndDataQuery( iar );
        // Prefers the source's TotalCount; otherwise the size from the preceding step must be
        // present, or Value throws InvalidOperationException.
        long dataSourceSize = queryResult.TotalCount ?? context.DataSourceSize.Value;

        var keyContext = GetCurrentContext( sortRequest, filterRequest, dataSourceSize );
        // offset is the position within the returned page, so with startIndex 4 the third item
        // gets index 6.
        var indexedItems = ( queryResult.Data != null ) ? queryResult.Data.Cast<object>().Select( ( item, offset ) =>
          new IndexDataObject( item, startIndex + offset, keyContext ) ).ToList() : new List<IndexDataObject>( 0 );

        bool forward = context.IsQueryingForward;
        // Backward pages are fetched in ascending index order and reversed so the caller receives
        // the item nearest the target first.
        if( !forward )
          indexedItems.Reverse();

        // A backward page must hold exactly the computed length; a short page, or a request with
        // no take, cannot be mapped back to the target, so an empty result carrying only the size
        // is returned.
        if( !forward && ( ( indexedItems.Count != length.GetValueOrDefault() ) || !length.HasValue ) )
        {
          return new DependentCallResult( new DataQueryResult( Enumerable.Empty<IndexDataObject>(), null, dataSourceSize ) );
        }

        long? indexForward = null;
        if( forward )
        {
          if( queryResult.InlineCount.HasValue )
          {
            // When the source reports an inline count it replaces the size in this difference,
            // e.g. inline count 100 and target 10 give 90.
            indexForward = queryResult.InlineCount.Value - targetIndex;
          }
          else
          {
            // Left null when the target lies beyond the end, or when the page reaches past the
            // known size so the two figures disagree.
            indexForward = dataSourceSize - targetIndex;
            if( ( indexForward < 0 ) || ( startIndex + indexedItems.Count > dataSourceSize ) )
              indexForward = null;
          }
        }
        else
        {
          // Backward, the items from the target down to index 0 number target + 1, e.g. 8 for
          // target 7.
          indexForward = targetIndex + 1;
        }
        return new DependentCallResult( new DataQueryResult( indexedItems, indexForward, dataSourceSize ) );
      } );
    }

    /// <summary>
    /// Completes synchronously with no items but still reports how many items lie from the start
    /// position in the query direction. Forward, the figure is clamped at zero (size 50 and start
    /// 60 give 0) and stays null when the size is unknown.
    /// </summary>
    private DependentCall GetDataOutOfBound(QueryContext context)
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      return new DependentCall( ( cb, st ) =>
      {
        long? indexForward = null;
        long? dataSourceSize = context.DataSourceSize;
        if( context.IsQueryingForward )
        {
          if( dataSourceSize.HasValue )
            indexForward = Math.Max( dataSourceSize.Value - context.StartIndex, 0 );
        }
        else
        {
          indexForward = context.StartIndex + 1;
        }
        AsyncResult result = new AsyncResult( GetDataCallId, cb, st );
        result.StartSync( new DataQueryResult( Enumerable.Empty<IndexDataObject>(), indexForward, dataSourceSize ) );
        return result;
      }, ( par, iar ) =>
      {
        iar.ValidateCallEnd( GetDataCallId );
        return new DependentCallResult( iar.GetCallResult<DataQueryResult>() );
      } );
    }

    /// <summary>
    /// Works out the index range whose group counts are needed and picks the cheapest way to get
    /// them: a fixed result of zeros for an empty range, a fixed result of ones for a single item,
    /// or a real group count query otherwise.
    /// </summary>
    private DependentCall GetGroupCount(SortRequest sortRequest, FilterRequest filterRequest, GroupCountQueryContext context)
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      return new DependentCall( ( cb, st ) =>
      {
        AsyncResult result = new AsyncResult( GetGroupCountsCallId, cb, st );

        long skipCount;
        long takeCount;
        if( context.GroupExists )
        {
          bool forward = context.IsQueryingForward;
          if( context.GroupSize != null )
          {
            long groupDataSourceSize = context.GroupSize.Value;
            long targetIndex = context.StartIndex;
            long groupStartIndex = context.GroupStartIndex;
            // Forward within a group, the range starts at the later of the target and the group
            // start and takes what is left of the group; e.g. group start 20, size 10 and target
            // 25 give skip 25 and take 5.
            if( forward )
            {
              skipCount = Math.Max( targetIndex, groupStartIndex );
              takeCount = Math.Max( 0, groupDataSourceSize - ( skipCount - groupStartIndex ) );
            }
            else
            {
              // Backward within a group, the range ends at the target; e.g. group start 20, size
              // 10 and target 25 give skip 20 and take min(10, 6) = 6, covering indices 20 to 25.
              skipCount = Math.Min( targetIndex, groupStartIndex );
              takeCount = Math.Max( 0, Math.Min( groupDataSourceSize, targetIndex - groupStartIndex + 1 ) );
            }
          }
          else
          {
            // Without a group, forward counts run from the start index to the end of the source
            // and backward counts from index 0 up to and including the start index.
            if( forward )
            {
              skipCount = context.StartIndex;
              takeCount = Math.Max( 0, context.DataSourceSize.Value - skipCount );
            }
            else
            {
              skipCount = 0;
              takeCount = context.StartIndex + 1;
            }
          }
        }
        else
        {
          // A group that does not exist counts zero groups at every level.
          skipCount = 0;
          takeCount = 0;
        }

        if( ( takeCount <= 0 ) || ( skipCount < 0 ) )
        {
          // An empty range reports zero groups and a single item reports one group at every sort
          // level, without querying the source.
          result.AddDependentCall( this.GetEmptyGroupCount( sortRequest ) );
        }
        else if( takeCount == 1 )
        {
          result.AddDependentCall( this.GetUniqueGroupCount( sortRequest ) );
        }
        else
        {
          SkipRequest skipRequest = ( skipCount > 0 ) ? new SkipRequest( skipCount ) : null;
          // Convert.ToInt32 throws OverflowException when the range holds more than int.MaxValue
          // items.
          TakeRequest takeRequest = new TakeRequest( Convert.ToInt32( takeCount ) );
          result.AddDependentCall( this.GetGroupCount( sortRequest, filterRequest, skipRequest, takeRequest ) );
        }

        result.Start();

        return result;
      }, ( par, iar ) =>
      {
        iar.ValidateCallEnd( GetGroupCountsCallId );
        return new DependentCallResult( iar.GetCallResult<GroupCountQueryResult>() );
      } );
    }

    /// <summary>
    /// Queries group counts for the given window and rejects a null sort or take. A skip of zero or
    /// less is dropped, so the source then receives no skip request at all.
    /// </summary>
    private DependentCall GetGroupCount(
      SortRequest sortRequest,
      FilterRequest filterRequest,
      SkipRequest skipRequest,
      TakeRequest takeRequest )
    {
      if( sortRequest == null )
        throw new ArgumentNullException( "sortRequest" );

      if( takeRequest == null )
        throw new ArgumentNullException( "takeRequest" );

      return new DependentCall( ( cb, st ) =>
      {
        skipRequest = ( ( skipRequest != null ) && ( skipRequest.Count > 0 ) ) ? skipRequest : null;
        GroupCountQueryParameters dataQueryParameters = new GroupCountQueryParameters( sortRequest, filterRequest, null, null, skipRequest, takeRequest );
        return this.BeginGroupCountQuery( dataQueryParameters, cb, st );
      }, ( par, iar ) =>
      {
        GroupCountQueryResult queryResult = this.EndGroupCountQuery( iar );
        return new DependentCallResult( queryResult );
      } );
    }

    private DependentCall GetEmptyGroupCount(SortRequest sortRequest)
    {
      return GetFixedGroupCount( sortRequest, 0 );
    }

    private DependentCall GetUniqueGroupCount(SortRequest sortRequest)
    {
      return GetFixedGroupCount( sortRequest, 1 );
    }

    /// <summary>
    /// Builds a result with the same count for each sort description, completed synchronously; e.g.
    /// three sort levels and count 1 give [1, 1, 1].
    /// </summary>
    private DependentCall GetFixedGroupCount(SortRequest sortRequest, long count)
    {
      if( sortRequest == null )
        throw new ArgumentNullException( "sortRequest" );

      return new DependentCall( ( cb, st ) =>
      {
        var sortDescriptions = Enumerable.Repeat( count, sortRequest.SortDescriptions.Count ).ToList();
        GroupCountQueryResult result = new GroupCountQueryResult( sortDescriptions );

        AsyncResult asyncResult = new AsyncResult( GetFixedGroupCountCallId, cb, st );
        asyncResult.StartSync( result );
        return asyncResult;
      }, ( par, iar ) =>
      {
        iar.ValidateCallEnd( GetFixedGroupCountCallId );
        return new DependentCallResult( iar.GetCallResult<GroupCountQueryResult>() );
      } );
    }

    /// <summary>
    /// Positions at an item handed out earlier. The item must be an IndexDataItem, whose index and
    /// deleted flag become the start index and TargetDeleted.
    /// </summary>
    private DependentCall GetItemStartIndex(ItemJumpRequest jumpRequest, SortRequest sortRequest, FilterRequest filterRequest, QueryContext context)
    {
      if( jumpRequest == null )
        throw new ArgumentNullException( "jumpRequest" );

      if( context == null )
        throw new ArgumentNullException( "context" );

      var indexItem = jumpRequest.Item as IndexDataItem;
      if( indexItem == null )
        throw new DataInternalException();

      return this.GetItemStartIndex( sortRequest, filterRequest, indexItem.Index, indexItem.IsDeleted, context );
    }

    /// <summary>
    /// Returns a positioning step only when some jump value holds an IndexKey, using the first one
    /// found; a null return tells FindGroupStartIndex to fall back to a find query.
    /// </summary>
    private DependentCall GetItemStartIndex(JumpRequest jumpRequest, SortRequest sortRequest, FilterRequest filterRequest, QueryContext context)
    {
      if( jumpRequest == null )
        throw new ArgumentNullException( "jumpRequest" );

      if( context == null )
        throw new ArgumentNullException( "context" );

      var indexKey = ( from value in jumpRequest.Values
                       select new { jump = value, key = value.Value as IndexKey } ).Where( a => a.key != null ).Select( a => a.key ).FirstOrDefault();
      if( indexKey != null )
        return this.GetItemStartIndex( sortRequest, filterRequest, indexKey, false, context );
      return null;
    }

    /// <summary>
    /// Throws when the key was produced under a different sort or filter. Otherwise the key's index
    /// becomes the start index, to be mirrored later when the key's order is the reverse of the
    /// current converted order.
    /// </summary>
    private DependentCall GetItemStartIndex(SortRequest sortRequest, FilterRequest filterRequest, IndexKey key, bool targetItemDeleted, QueryContext context)
    {
      bool reverse = ValidateIndexKey( key, sortRequest, filterRequest );

      long startIndex = key.Value.Value;
      context.StartIndex = startIndex;
      context.TargetDeleted = targetItemDeleted;

      return this.GetItemStartIndex( filterRequest, context, reverse );
    }

    /// <summary>
    /// When the key's order is reversed, the index is mirrored once the filtered size is known:
    /// size 100 and key index 10 give 89, clamped at 0. Otherwise nothing more is needed and the
    /// no-op step is returned.
    /// </summary>
    private DependentCall GetItemStartIndex(FilterRequest filterRequest, QueryContext context, bool isStartIndexReversed)
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( !isStartIndexReversed )
        return this.EmptyDependentCall;

      DependentCall calculateIndex = new DependentCall( ( cb, st ) =>
      {
        AsyncResult result = new AsyncResult( GetStartIndexCallId, cb, st );
        long startIndex = Math.Max( 0, context.DataSourceSize.Value - context.StartIndex - 1 );
        context.StartIndex = startIndex;
        result.StartSync( startIndex );
        return result;
      }, ( par, iar ) =>
      {
        iar.ValidateCallEnd( GetStartIndexCallId );
        return new DependentCallResult( null );
      } );
      return new DependentCall( ( cb, st ) =>
      {
        AsyncResult result = new AsyncResult( GetStartIndexCallId, cb, st );
        // calculateIndex must run after the size step because it reads DataSourceSize.
        result.AddDependentCall( this.GetDataSourceSize( null, filterRequest, null, context ) );
        result.AddDependentCall( calculateIndex );
        result.Start();
        return result;
      }, ( par, iar ) =>
      {
        iar.ValidateCallEnd( GetStartIndexCallId );
        return new DependentCallResult( null );
      } );
    }

    /// <summary>
    /// Sets the natural start: index 0 forward, or the last index (size - 1) backward, which is
    /// only known after the size step completes.
    /// </summary>
    private DependentCall GetStartIndex(SortRequest sortRequest, FilterRequest filterRequest, QueryContext context)
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      context.TargetDeleted = false;
      if( context.IsQueryingForward )
      {
        context.StartIndex = 0;
        return this.EmptyDependentCall;
      }

      return new DependentCall( ( cb, st ) =>
      {
        AsyncResult result = new AsyncResult( GetStartIndexCallId, cb, st );
        result.AddDependentCall( this.GetDataSourceSize( sortRequest, filterRequest, null, context ) );
        result.Start();
        return result;
      }, ( par, iar ) =>
      {
        iar.ValidateCallEnd( GetStartIndexCallId );
        // An empty source gives -1, which GetIndexRange turns into a zero-length range, so GetData
        // returns an out-of-bound result.
        context.StartIndex = context.DataSourceSize.Value - 1;
        return new DependentCallResult( null );
      } );
    }

    /// <summary>
    /// Positions at the first or last item matching the jump values. An IndexKey among the values
    /// is used directly; otherwise a find query over the converted sort is issued, which requires
    /// CanFind.
    /// </summary>
    private DependentCall FindGroupStartIndex(JumpRequest jumpRequest, SortRequest sortRequest, FilterRequest filterRequest, QueryContext context)
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( jumpRequest == null )
        throw new ArgumentNullException( "jumpRequest" );

      if( sortRequest == null )
        throw new ArgumentNullException( "sortRequest" );

      DependentCall getIndex = this.GetItemStartIndex( jumpRequest, sortRequest, filterRequest, context );
      if( getIndex != null )
        return getIndex;

      if( !this.CanFind )
        throw new DataInternalException();

      return new DependentCall( ( cb, st ) =>
      {
        // Only as many values as there are sort levels are searched; Before maps to the first
        // match and After to the last.
        var findValues = jumpRequest.Values.Take( sortRequest.SortDescriptions.Count )
                                           .Select( jumpValue => new FindValue( jumpValue.Value ) );
        var findPosition = ( jumpRequest.StartPosition == JumpStartPosition.Before ) ? FindPosition.First : FindPosition.Last;
        var findRequest = new FindRequest( findValues, findPosition );
        FindQueryParameters findQueryParameters = new FindQueryParameters( sortRequest, filterRequest, findRequest );
        return this.BeginFindQuery( findQueryParameters, cb, st );
      }, ( par, iar ) =>
      {
        FindQueryResult queryResult = this.EndFindQuery( iar );
        FindResult result = queryResult.Result;
        long index = result.Index;
        // After an exact match with After, the start moves one past the match in the query
        // direction; e.g. a last match at 40 gives 41 forward or 39 backward. A miss keeps the
        // returned index and sets TargetDeleted.
        if( result.IsMatch && ( jumpRequest.StartPosition == JumpStartPosition.After ) )
        {
          if( context.IsQueryingForward )
            ++index;
          else
            --index;
        }
        context.StartIndex = index;
        context.TargetDeleted = !result.IsMatch;
        return new DependentCallResult( index );
      } );
    }

    /// <summary>
    /// Finds the first index of the group chosen by the filter-group values. It runs after
    /// GetGroupSize, so an empty group skips the find and completes through the no-op step. The
    /// CanFind check happens when the step is built, not when it runs.
    /// </summary>
    private DependentCall FindGroupCountGroupStartIndex(FilterGroupRequest filterGroupRequest, SortRequest sortRequest, FilterRequest filterRequest, GroupCountQueryContext context)
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( filterGroupRequest == null )
        throw new ArgumentNullException( "filterGroupRequest" );

      if( sortRequest == null )
        throw new ArgumentNullException( "sortRequest" );

      if( !this.CanFind )
        throw new DataInternalException();

      return new DependentCall( ( cb, st ) =>
      {
        // GroupExists was set by the group size step; the end lambda repeats this test so that it
        // matches the kind of IAsyncResult produced here.
        if( !context.GroupExists )
        {
          AsyncResult result = new AsyncResult( GetGroupCountGroupStartIndexCallId, cb, st );
          result.AddDependentCall( this.EmptyDependentCall );
          result.Start();
          return result;
        }

        var findValues = filterGroupRequest.Values.Take( sortRequest.SortDescriptions.Count )
                                                  .Select( filterValue => new FindValue( filterValue.Value ) );
        var findRequest = new FindRequest( findValues, FindPosition.First );
        FindQueryParameters findQueryParameters = new FindQueryParameters( sortRequest, filterRequest, findRequest );
        return this.BeginFindQuery( findQueryParameters, cb, st );
      }, ( par, iar ) =>
      {
        if( !context.GroupExists )
        {
          iar.ValidateCallEnd( GetGroupCountGroupStartIndexCallId );
        }
        else
        {
          FindQueryResult queryResult = this.EndFindQuery( iar );
          FindResult result = queryResult.Result;
          // A miss also marks the group as absent, so GetGroupCount counts zero groups.
          context.GroupExists = result.IsMatch;
          context.GroupStartIndex = result.Index;
        }
        return new DependentCallResult( null );
      } );
    }

    /// <summary>
    /// Size of the filtered source, or of one group when a filter group is given, stored in
    /// context.DataSourceSize.
    /// </summary>
    private DependentCall GetDataSourceSize(SortRequest sortRequest, FilterRequest filterRequest, FilterGroupRequest filterGroupRequest, QueryContext context)
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      Func<long?> sizeGetter = () => context.DataSourceSize;
      Action<long> sizeSetter = ( size ) => { context.DataSourceSize = size; };
      return this.GetSize( sortRequest, filterRequest, filterGroupRequest, sizeGetter, sizeSetter );
    }

    private DependentCall GetGroupSize(SortRequest sortRequest, FilterRequest filterRequest, FilterGroupRequest filterGroupRequest, GroupCountQueryContext context)
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      Func<long?> sizeGetter = () => context.GroupSize;
      // A zero-size group is marked absent here, which lets the find and count steps that follow
      // finish without querying.
      Action<long> sizeSetter = ( size ) => { context.GroupSize = size; context.GroupExists = ( size > 0 ); };
      return this.GetSize( sortRequest, filterRequest, filterGroupRequest, sizeGetter, sizeSetter );
    }

    /// <summary>
    /// The getter is read when the step is built, not when it runs. If a size is already present,
    /// the step completes synchronously without a count query; otherwise the count query's result
    /// goes through the setter. The sort request is sent only together with a filter group.
    /// </summary>
    private DependentCall GetSize(SortRequest sortRequest, FilterRequest filterRequest, FilterGroupRequest filterGroupRequest,
                                  Func<long?> sizeGetter, Action<long> sizeSetter)
    {
      if( sizeGetter == null )
        throw new ArgumentNullException( "sizeGetter" );

      if( sizeSetter == null )
        throw new ArgumentNullException( "sizeSetter" );

      long? currentSize = sizeGetter();
      if( currentSize != null )
      {
        return new DependentCall( ( cb, st ) =>
        {
          AsyncResult result = new AsyncResult( GetSizeCallId, cb, st );
          result.StartSync( currentSize.Value );
          return result;
        }, ( par, iar ) =>
        {
          iar.ValidateCallEnd( GetSizeCallId );
          return new DependentCallResult( null );
        } );
      }

      return new DependentCall( ( cb, st ) =>
      {
        CountQueryParameters dataQueryParameters;
        if( filterGroupRequest == null )
          dataQueryParameters = new CountQueryParameters( null, filterRequest, null, null );
        else
          dataQueryParameters = new CountQueryParameters( sortRequest, filterRequest, null, filterGroupRequest );

        return this.BeginCountQuery( dataQueryParameters, cb, st );
      }, ( par, iar ) =>
      {
        CountQueryResult queryResult = this.EndCountQuery( iar );
        long dataSourceSize = queryResult.Count;
        sizeSetter( dataSourceSize );
        return new DependentCallResult( null );
      } );
    }

    /// <summary>
    /// Each overload rejects a filter that references the index key, then rewrites sort and jump
    /// for the chosen direction.
    /// </summary>
    private CountQueryParameters ConvertQueryParameters(CountQueryParameters queryParameters)
    {
      if( IsUsingIndexKey( queryParameters.Filter ) )
        throw new DataInternalException();

      // Recomputed from the original sort, matching the value the caller stored in
      // context.IsQueryingForward.
      bool isQueryingForward = this.IsQueryingForward( queryParameters.Sort );
      return new CountQueryParameters( this.ConvertToDefaultSortRequest( queryParameters.Sort, isQueryingForward ),
                                       queryParameters.Filter,
                                       this.ConvertToDefaultJumpRequest( queryParameters.Jump, isQueryingForward ),
                                       queryParameters.FilterGroup );
    }

    private DataQueryParameters ConvertQueryParameters(DataQueryParameters queryParameters)
    {
      if( IsUsingIndexKey( queryParameters.Filter ) )
        throw new DataInternalException();

      bool isQueryingForward = this.IsQueryingForward( queryParameters.Sort );
      return new DataQueryParameters( queryParameters.Take,
                                      queryParameters.Skip,
                                      this.ConvertToDefaultSortRequest( queryParameters.Sort, isQueryingForward ),
                                      queryParameters.Filter,
                                      queryParameters.ItemJump,
                                      this.ConvertToDefaultJumpRequest( queryParameters.Jump, isQueryingForward ) );
    }

    private GroupCountQueryParameters ConvertQueryParameters(GroupCountQueryParameters queryParameters)
    {
      if( IsUsingIndexKey( queryParameters.Filter ) )
        throw new DataInternalException();

      bool isQueryingForward = this.IsQueryingForward( queryParameters.Sort );
      return new GroupCountQueryParameters( this.ConvertToDefaultSortRequest( queryParameters.Sort, isQueryingForward ),
                                            queryParameters.Filter,
                                            this.ConvertToDefaultJumpRequest( queryParameters.Jump, isQueryingForward ),
                                            queryParameters.FilterGroup,
                                            null, null );
    }

    private StatQueryParameters ConvertQueryParameters(StatQueryParameters queryParameters)
    {
      if( IsUsingIndexKey( queryParameters.Filter ) )
        throw new DataInternalException();

      bool isQueryingForward = this.IsQueryingForward( queryParameters.Sort );
      return new StatQueryParameters( queryParameters.Function,
                                      this.ConvertToDefaultSortRequest( queryParameters.Sort, isQueryingForward ),
                                      queryParameters.Filter,
                                      queryParameters.FilterGroup );
    }

    /// <summary>
    /// Expands an index-key sort into the default order and, when querying backward, flips every
    /// other direction but not the default order. E.g. backward [Name asc, index key] with default
    /// [Id asc] gives [Name desc, Id asc]. Returns null when no descriptions remain.
    /// </summary>
    private SortRequest ConvertToDefaultSortRequest(SortRequest sortRequest, bool isQueryingForward)
    {
      List<SortDescription> descriptionList = new List<SortDescription>();
      if( sortRequest != null )
      {
        foreach( var sort in sortRequest.SortDescriptions )
        {
          if( sort.PropertyName == IndexKeyPropertyName )
          {
            descriptionList.AddRange( this.m_defaultSortOrder );
          }
          else
          {
            if( isQueryingForward )
            {
              descriptionList.Add( sort );
            }
            else
            {
              descriptionList.Add( new SortDescription( sort.PropertyName, ( sort.Direction == ListSortDirection.Ascending ) ? ListSortDirection.Descending : ListSortDirection.Ascending ) );
            }
          }
        }
      }
      return ( descriptionList.Count > 0 ) ? new SortRequest( descriptionList ) : null;
    }

    /// <summary>
    /// When querying backward, Before and After swap because the data is read in reverse order; the
    /// jump values are kept as they are.
    /// </summary>
    private JumpRequest ConvertToDefaultJumpRequest(JumpRequest jumpRequest, bool isQueryingForward)
    {
      if( ( jumpRequest == null ) || ( isQueryingForward ) )
        return jumpRequest;

      JumpStartPosition startPosition = ( jumpRequest.StartPosition == JumpStartPosition.After ) ? JumpStartPosition.Before : JumpStartPosition.After;
      return new JumpRequest( jumpRequest.Values, startPosition );
    }

    /// <summary>
    /// A null or empty sort counts as forward. An index-key sort decides by its own direction;
    /// otherwise the requested order is used if the source supports it, then its full reversal, and
    /// DataInternalException is thrown when neither is supported.
    /// </summary>
    private bool IsQueryingForward(SortRequest sortRequest)
    {
      if( ( sortRequest == null ) || ( sortRequest.SortDescriptions.Count <= 0 ) )
        return true;

      IEnumerable<SortDescription> sortDescriptions = sortRequest.SortDescriptions;
      foreach( var sort in sortDescriptions )
      {
        if( sort.PropertyName == IndexKeyPropertyName )
          return ( sort.Direction == ListSortDirection.Ascending );
      }

      if( this.CanSortBy( sortDescriptions ) )
        return true;

      var reversedSortDescriptions = ( from sort in sortDescriptions
                                       select new { sort, direction = ( sort.Direction == ListSortDirection.Ascending ) ? ListSortDirection.Descending : ListSortDirection.Ascending } ).Select( a => new SortDescription( a.sort.PropertyName, a.direction ) ).ToList();
      if( this.CanSortBy( reversedSortDescriptions ) )
        return false;

      throw new DataInternalException();
    }

    /// <summary>
    /// Forward: size 100 and start 30 give 70; backward: start 30 gives 31. Both clamp at zero.
    /// </summary>
    private static DependentCall GetItemsCount(QueryContext context)
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      return new DependentCall( ( cb, st ) =>
      {
        AsyncResult result = new AsyncResult( GetItemsCountCallId, cb, st );

        long startIndex = context.StartIndex;
        long count;
        if( context.IsQueryingForward )
        {
          var dataSourceSize = context.DataSourceSize.Value;
          count = Math.Max( 0, dataSourceSize - startIndex );
        }
        else
        {
          count = Math.Max( 0, startIndex + 1 );
        }

        result.StartSync( new CountQueryResult( count ) );

        return result;
      }, ( par, iar ) =>
      {
        iar.ValidateCallEnd( GetItemsCountCallId );
        return new DependentCallResult( iar.GetCallResult<CountQueryResult>() );
      } );
    }

    /// <summary>
    /// Converts a target, skip and take into an ascending range. Forward, the range starts skip
    /// items after the target. Backward, the last item lies skip items before the target and the
    /// range extends take items downward, clamped at 0; with no take it reaches down to 0. A
    /// negative start gives length 0.
    /// </summary>
    private static void GetIndexRange(long targetIndex,
                                      long skipCount,
                                      int? takeCount,
                                      bool forward,
                                      out long startIndex,
                                      out int? length)
    {
      startIndex = targetIndex + ( forward ? skipCount : -skipCount );
      length = takeCount;

      if( startIndex < 0 )
        length = 0;

      // Forward ranges, explicit zero lengths and negative starts need no further adjustment.
      if( forward || ( ( length.GetValueOrDefault() == 0 ) && length.HasValue ) || ( startIndex < 0 ) )
        return;

      long indexEnd = startIndex;

      // e.g. end 3 with take 10 clamps the start to 0, giving length 4.
      startIndex = takeCount.HasValue ? Math.Max( startIndex - takeCount.Value + 1, 0 ) : 0;

      length = Convert.ToInt32( indexEnd - startIndex + 1 );
    }

    /// <summary>
    /// Captures the sort, filter and size under which the indices were produced; IsIndexKeyValid
    /// later compares an IndexKey's context against the current request.
    /// </summary>
    private static DataQueryContext GetCurrentContext(SortRequest sortRequest, FilterRequest filterRequest, long dataSourceSize)
    {
      var sortDescriptions = ( sortRequest != null ) ? sortRequest.SortDescriptions : Enumerable.Empty<SortDescription>();
      Predicate<object> filterPredicate = null;
      FilterExpressionBase filterExpression = null;

      if( filterRequest != null )
      {
        filterPredicate = filterRequest.Filter;
        filterExpression = filterRequest.Expression;
      }

      return new DataQueryContext( sortDescriptions, filterPredicate, filterExpression, dataSourceSize );
    }

    /// <summary>
    /// Returns whether the key's order is the reverse of the current sort; a key that cannot be
    /// used throws DataInternalException.
    /// </summary>
    private static bool ValidateIndexKey(IndexKey key, SortRequest sortRequest, FilterRequest filterRequest)
    {
      bool reverse;
      if( !IsIndexKeyValid( key, sortRequest, filterRequest, out reverse ) )
        throw new DataInternalException();

      return reverse;
    }

    /// <summary>
    /// A key is valid only with a real context, the same filter predicate and expression (compared
    /// with ==), and matching sort property names at each position. Directions must either all
    /// match or all differ, and all differing sets reverse. E.g. key [A asc, B desc] is valid and
    /// reversed against [A desc, B asc], but invalid against [A desc, B desc].
    /// </summary>
    private static bool IsIndexKeyValid(IndexKey key, SortRequest sortRequest, FilterRequest filterRequest, out bool reverse)
    {
      reverse = false;

      if( ( key == null ) || ( key.Context == null ) || ( !key.Value.HasValue ) )
        return false;

      DataQueryContext queryContext = key.Context;
      // DataQueryContext.None marks a key that has no usable context.
      bool isValid = !Object.ReferenceEquals( queryContext, DataQueryContext.None );

      isValid &=
        ( ( filterRequest == null ) && ( queryContext.FilterPredicate == null ) && ( queryContext.FilterExpression == null ) ) ||
        ( ( filterRequest != null ) && ( queryContext.FilterPredicate == filterRequest.Filter ) && ( queryContext.FilterExpression == filterRequest.Expression ) );

      isValid &=
        ( ( sortRequest == null ) && ( queryContext.SortDescriptions.Count <= 0 ) ) ||
        ( ( sortRequest != null ) && ( queryContext.SortDescriptions.Count == sortRequest.SortDescriptions.Count ) );

      if( isValid && ( sortRequest != null ) )
      {
        int sortCount = sortRequest.SortDescriptions.Count;
        bool? localReverse = null;
        for( int i = 0; ( ( isValid ) && ( i < sortCount ) ); i++ )
        {
          var description = sortRequest.SortDescriptions[i];
          if( description.PropertyName == queryContext.SortDescriptions[i].PropertyName )
          {
            bool descriptionReverse = description.Direction != queryContext.SortDescriptions[i].Direction;

            if( localReverse.HasValue )
              isValid = localReverse.Value == descriptionReverse;
            else
              localReverse = descriptionReverse;
          }
          else
          {
            isValid = false;
            break;
          }
        }

        if( isValid )
          reverse = localReverse.GetValueOrDefault( false );
      }
      return isValid;
    }

    /// <summary>
    /// Returns false when there is no filter or the filter is a predicate only, because only an
    /// expression tree can be inspected.
    /// </summary>
    private static bool IsUsingIndexKey(FilterRequest filterRequest)
    {
      if( ( filterRequest == null ) || ( filterRequest.Expression == null ) )
        return false;

      IndexKeyUsageVisitor visitor = new IndexKeyUsageVisitor( filterRequest.Expression );
      return visitor.Result;
    }
    #endregion Private
    #endregion Methods
  }
}
