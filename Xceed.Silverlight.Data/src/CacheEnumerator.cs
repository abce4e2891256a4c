/*
 * Keeps a window of consecutive DataPath items from the child enumerator, in the current sort
 * order, along with where that window sits in the whole data set: the offset of its first item
 * from the start or the end, and the total count, each exact or estimated. BeginJumpMoveAndFetch
 * answers as much of a request as the window can, then asks the child for the rest, starting from
 * the cache's end position. EndJumpMoveAndFetch merges the child's page back into the window,
 * trims it to CacheSize and joins both parts into one result. Change notifications from the child
 * insert, remove or move cached items and adjust the offset and count through HandleItemChangeCore
 * and UpdateCountInformation. Statistic results are memoized per StatParameters, and all shared
 * state is guarded by SyncRoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Services.Client;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  internal abstract class CacheEnumerator : AsyncParentEnumerator<DataPath>
  {
    /// <summary>
    /// EndJumpMoveAndFetch and EndGetStatValues check these ids, so an async result is only
    /// accepted by the End method that matches the Begin method that created it.
    /// </summary>
    private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
    private static readonly Guid GetStatValuesCallId = DataUtils.CreateCallId();

    /// <summary>
    /// Both helpers are required by the constructor: the compare helper orders items and sort
    /// values, and the item helper reads member values when sort values must be compared.
    /// </summary>
    private readonly IContextualCompareHelper m_compareHelper;
    private readonly IContextualItemHelper m_itemHelper;

    /// <summary>
    /// Upper bound enforced by TrimCache after a merge; zero is accepted and means every merged
    /// page is trimmed away.
    /// </summary>
    private int m_cacheSize;

    /// <summary>
    /// Cached items in ascending sort order with no gaps between them, so index 0 is the cached
    /// item nearest the start of the data and offsets can be derived from list indexes.
    /// </summary>
    private List<DataPath> m_cachedItems = new List<DataPath>();
    /// <summary>
    /// Total number of items in the data set; null when unknown, and turned into an estimate when
    /// the child resets.
    /// </summary>
    private EstimateInt64 m_totalItemCount;
    /// <summary>
    /// Keyed by StatParameters rebuilt with a resolved context, so results computed under one
    /// context are not returned for another.
    /// </summary>
    private Dictionary<StatParameters, StatResults> m_cachedStatResults = new Dictionary<StatParameters, StatResults>();

    /// <summary>
    /// Position of cached item 0, counted from BeforeFirst or from AfterLast; null when unknown,
    /// which makes both limit checks answer Maybe.
    /// </summary>
    private RelativeOffset m_firstItemOffset;

    /// <summary>
    /// Set by Dispose; after that EndJumpMoveAndFetch returns null instead of merging late child
    /// results.
    /// </summary>
    private bool m_disposed;

    protected CacheEnumerator(
      IAsyncEnumerator<DataPath> childEnumerator,
      IContextualCompareHelper compareHelper,
      IContextualItemHelper itemHelper,
      int cacheSize )
      : base( childEnumerator )
    {
      if( compareHelper == null )
        throw new ArgumentNullException( "compareHelper" );

      if( itemHelper == null )
        throw new ArgumentNullException( "itemHelper" );

      // A cache size of zero is allowed; TrimCache then removes every merged item.
      if( cacheSize < 0 )
        throw new ArgumentOutOfRangeException( "cacheSize", "cacheSize must be greater than or equal to zero." );

      m_compareHelper = compareHelper;
      m_itemHelper = itemHelper;
      m_cacheSize = cacheSize;
    }

    #region Properties

    /// <summary>
    /// True only when an exact offset proves cached item 0 is the first item of the data; an
    /// estimated or missing offset gives Maybe, which reads as false.
    /// </summary>
    protected bool IsCacheAtStart
    {
      get
      {
        lock( SyncRoot )
        {
          return ( this.CalculateCacheLimitPosition( true ) == CachePositionState.Yes );
        }
      }
    }

    /// <summary>
    /// True only when exact offset and count prove the last cached item is the last item of the
    /// data.
    /// </summary>
    protected bool IsCacheAtEnd
    {
      get
      {
        lock( SyncRoot )
        {
          return ( this.CalculateCacheLimitPosition( false ) == CachePositionState.Yes );
        }
      }
    }

    protected IContextualCompareHelper CompareHelper
    {
      get
      {
        return m_compareHelper;
      }
    }

    protected IContextualItemHelper ItemHelper
    {
      get
      {
        return m_itemHelper;
      }
    }

    /// <summary>
    /// The setter is private; SetCacheSize is the only path that changes it and it trims the list
    /// when the size shrinks.
    /// </summary>
    internal int CacheSize
    {
      get
      {
        lock( SyncRoot )
        {
          return m_cacheSize;
        }
      }
      private set
      {
        lock( SyncRoot )
        {
          m_cacheSize = value;
        }
      }
    }

    /// <summary>
    /// Returns the live list, not a copy; the change handlers read its Count before taking the
    /// indexes they need.
    /// </summary>
    internal List<DataPath> CachedItems
    {
      get
      {
        return m_cachedItems;
      }
    }

    internal EstimateInt64 TotalItemCount
    {
      get
      {
        lock( SyncRoot )
        {
          return m_totalItemCount;
        }
      }
      set
      {
        lock( SyncRoot )
        {
          m_totalItemCount = value;
        }
      }
    }

    /// <summary>
    /// Exposes the live memoization dictionary filled by EndGetStatValues.
    /// </summary>
    internal IDictionary<StatParameters, StatResults> CachedStatResults
    {
      get
      {
        return m_cachedStatResults;
      }
    }

    internal RelativeOffset FirstItemOffset
    {
      get
      {
        return m_firstItemOffset;
      }
    }

    /// <summary>
    /// When both limits are proven, the cache holds the whole data set and can answer any request
    /// without the child.
    /// </summary>
    private bool IsCacheComplete
    {
      get
      {
        lock( SyncRoot )
        {
          return ( this.IsCacheAtStart && this.IsCacheAtEnd );
        }
      }
    }

    #endregion

    #region DataSourceContext

    /// <summary>
    /// A request without a context is treated as made under the current context, so cached
    /// positions can be matched against it.
    /// </summary>
    protected DataSourceContext GetContext( JumpMoveAndFetchParameters parameters )
    {
      var context = parameters.Context;
      if( context == null )
      {
        context = this.GetCurrentContext();
      }
      return context;
    }

    protected DataSourceContext GetContext( StatParameters parameters )
    {
      var context = parameters.Context;
      if( context == null )
      {
        context = this.GetCurrentContext();
      }
      return context;
    }

    /// <summary>
    /// Cached items and offsets are only meaningful under the context they were built with; a
    /// request under any other context is never answered from the cache.
    /// </summary>
    protected bool MatchCurrentContext( DataSourceContext context )
    {
      return Equals( context, this.GetCurrentContext() );
    }

    protected abstract DataSourceContext GetCurrentContext();

    #endregion

    #region Count Information Handling

    /// <summary>
    /// Merges new offset and count information into the stored values. Only exact values overwrite
    /// stored ones directly; then items the new figures place outside the data are cut off, and
    /// finally new values are discarded if they would contradict a stored proof that the cache
    /// reaches the start or the end.
    /// </summary>
    internal void UpdateCountInformation( RelativeOffset firstItemOffset, EstimateInt64 totalCount )
    {
      lock( SyncRoot )
      {
        // When the new and stored offsets are counted from opposite ends, both describe the same
        // first item, so the total follows: third from the start and eighth from the end gives 3 +
        // 8 - 1 = 10 items.
        if( firstItemOffset != null && m_firstItemOffset != null && firstItemOffset.ReferencePosition != m_firstItemOffset.ReferencePosition )
        {
          if( totalCount == null ||
              ( totalCount.IsEstimate && !firstItemOffset.IsEstimate && !m_firstItemOffset.IsEstimate ) )
          {
            totalCount = firstItemOffset.EstimateValue + m_firstItemOffset.EstimateValue;
            totalCount -= 1;
          }
        }

        //Updating the information
        var firstItemOffsetNotEstimate = ( firstItemOffset != null && !firstItemOffset.IsEstimate );
        // Estimates are not stored at this step; only exact values overwrite the stored count and
        // offset.
        var totalCountNotEstimate = ( totalCount != null && !totalCount.IsEstimate );

        if( totalCountNotEstimate )
          m_totalItemCount = totalCount;

        if( firstItemOffsetNotEstimate )
          m_firstItemOffset = firstItemOffset;

        if( firstItemOffsetNotEstimate )
        {
          // Position of cached item 0 counted from the opposite end: with 10 items and the first
          // item fourth from the end, it is 10 - 4 + 1 = 7th from the start.
          var relativeTotalCount = ( m_totalItemCount != null && !m_totalItemCount.IsEstimate
                                       ? new EstimateInt64( m_totalItemCount.Value - m_firstItemOffset.Value + 1 )
                                       : null );

          // One-based position of cached item 0 from the start; zero or less means the cache holds
          // items the exact figures place before the first item.
          var startCacheAbsoluteOffset = ( m_firstItemOffset.ReferencePosition == ReferencePoint.BeforeFirst
                                             ? m_firstItemOffset.EstimateValue
                                             : relativeTotalCount );
          var endCacheAbsoluteOffset = ( m_firstItemOffset.ReferencePosition == ReferencePoint.AfterLast
                                           ? m_firstItemOffset.EstimateValue
                                           : relativeTotalCount );

          // A start position of -1 means two cached items lie before the data start, so -(-1) + 1
          // = 2 items are removed and both offsets move by 2.
          if( startCacheAbsoluteOffset != null && startCacheAbsoluteOffset.Value <= 0 )
          {
            var removeCount = Convert.ToInt32( ( -startCacheAbsoluteOffset.Value ) + 1 );

            m_cachedItems.RemoveRange( 0, removeCount );
            m_firstItemOffset = DataUtils.CalculateRelativeOffset( m_firstItemOffset, removeCount );
            firstItemOffset = DataUtils.CalculateRelativeOffset( firstItemOffset, removeCount );
          }

          // A first item that is third from the end with five cached items means two trailing
          // items lie beyond the data end, so 5 - 3 = 2 items are removed from the tail.
          if( endCacheAbsoluteOffset != null && endCacheAbsoluteOffset.Value < m_cachedItems.Count )
          {
            var removeCount = Convert.ToInt32( m_cachedItems.Count - endCacheAbsoluteOffset.Value );

            m_cachedItems.RemoveRange( Convert.ToInt32( m_cachedItems.Count - removeCount ), removeCount );
          }
        }

        //Checking if the cache is to start or end
        if( firstItemOffset != null )
        {
          // A new offset that still places cached item 0 before the start, or fewer cached items
          // from the end than are cached, cannot be right for the current list, so the stored
          // offset is used instead.
          if( ( firstItemOffset.ReferencePosition == ReferencePoint.BeforeFirst && firstItemOffset.Value <= 0 ) ||
              ( firstItemOffset.ReferencePosition == ReferencePoint.AfterLast && firstItemOffset.Value < m_cachedItems.Count ) )
            firstItemOffset = m_firstItemOffset;
        }

        // A total smaller than the number of cached items cannot be right, so the stored count is
        // kept.
        if( totalCount != null &&
            ( totalCount.Value < m_cachedItems.Count ) )
          totalCount = m_totalItemCount;

        // Compares what the stored values prove about the limits with what the new values would
        // prove; new values are only accepted when they don't lose a proven limit.
        var atStart = this.IsCacheAtStart;
        var atEnd = this.IsCacheAtEnd;
        var storedAtStart = this.CalculateCacheLimitPosition( true, m_cachedItems.Count, firstItemOffset, totalCount ) == CachePositionState.Yes;
        var storedAtEnd = this.CalculateCacheLimitPosition( false, m_cachedItems.Count, firstItemOffset, totalCount ) == CachePositionState.Yes;

        // Losing the start proof drops the new offset; if the stored offset counts from the end,
        // the start proof depended on the total count, so the new count is dropped too.
        if( atStart && !storedAtStart )
        {
          firstItemOffset = null;

          if( m_firstItemOffset.ReferencePosition == ReferencePoint.AfterLast )
            totalCount = null;
        }

        // Same rule for the end proof, with the count dropped when the stored offset counts from
        // the start.
        if( atEnd && !storedAtEnd )
        {
          firstItemOffset = null;

          if( m_firstItemOffset.ReferencePosition == ReferencePoint.BeforeFirst )
            totalCount = null;
        }

        if( firstItemOffset != null )
          m_firstItemOffset = firstItemOffset;

        if( totalCount != null )
          m_totalItemCount = totalCount;
      }
    }

    #endregion

    #region Cache Handling
    /// <summary>
    /// Without cached items there is nothing to locate, so a null index makes HandleItemChangeCore
    /// mark the offset as an estimate.
    /// </summary>
    protected virtual void ChildDataRemoved( DataPath oldItem, SourcePosition removePosition )
    {
      lock( SyncRoot )
      {
        int? oldIndex = null;
        if( CachedItems.Count > 0 )
        {
          var context = GetCurrentContext();
          oldIndex = GetRemoveIndex( context, oldItem );
        }

        HandleItemChangeCore( true, oldIndex, false, null, null );
      }
    }

    /// <summary>
    /// The insert index is taken against the current list; tags from GetInsertIndex mark items that
    /// fall before or after the cache.
    /// </summary>
    protected virtual void ChildDataAdded( DataPath newItem )
    {
      lock( SyncRoot )
      {
        int? insertIndex = null;
        if( CachedItems.Count > 0 )
        {
          var context = GetCurrentContext();
          insertIndex = GetInsertIndex( context, newItem );
        }

        HandleItemChangeCore( false, null, true, insertIndex, newItem );
      }
    }

    /// <summary>
    /// Every cached item and the first item offset become invalid on a reset; the count is kept but
    /// only as an estimate.
    /// </summary>
    protected virtual void ChildDataReseted()
    {
      lock( SyncRoot )
      {
        m_cachedItems.Clear();
        this.ClearItemCountEstimates();
        m_totalItemCount = m_totalItemCount.ToEstimate();
      }
    }

    /// <summary>
    /// Both indexes are taken against the list before any change; HandleItemChangeCore shifts the
    /// old index when the insertion lands before it.
    /// </summary>
    protected virtual void ChildDataReplaced( DataPath oldItem, DataPath newItem )
    {
      int? oldIndex = null;
      int? newIndex = null;

      lock( SyncRoot )
      {
        if( CachedItems.Count > 0 )
        {
          var context = GetCurrentContext();
          oldIndex = GetRemoveIndex( context, oldItem );
          newIndex = GetInsertIndex( context, newItem );
        }

        HandleItemChangeCore( true, oldIndex, true, newIndex, newItem );
      }
    }

    /// <summary>
    /// A change that touches no sort member cannot move the item, so the cache and offsets are left
    /// as they are.
    /// </summary>
    protected virtual void ChildDataItemChanged( ItemChangedInfo itemChangedInfo )
    {
      if( itemChangedInfo == null )
        throw new ArgumentNullException( "itemChangedInfo" );

      var context = GetCurrentContext();

      if( !context.GetCurrentCompleteSortOrder().Any( itemChangedInfo.GetIsValueChanged ) )
        return;

      int? oldIndex = null;
      int? newIndex = null;
      // The target's new position comes from its current values, while its old position comes from
      // GetModifiedItemIndexInfo, which can use old sort values when the item isn't cached.
      var target = (DataPath)itemChangedInfo.Target;

      lock( SyncRoot )
      {
        if( CachedItems.Count > 0 )
        {
          oldIndex = GetModifiedItemIndexInfo( context, itemChangedInfo );
          newIndex = GetInsertIndex( context, target );
        }

        HandleItemChangeCore( true, oldIndex, true, newIndex, target );
      }
    }

    /// <summary>
    /// Dispatches to the per-action handler before the base class forwards the change; unknown
    /// actions throw NotSupportedException.
    /// </summary>
    protected override void ChildDataChanged( DataChangedEventArgs args )
    {
      if( args.Action == DataChangedAction.Remove )
        ChildDataRemoved( (DataPath)args.OldItem, args.RemovePosition );
      else if( args.Action == DataChangedAction.Add )
        ChildDataAdded( (DataPath)args.NewItem );
      else if( args.Action == DataChangedAction.Reset )
        ChildDataReseted();
      else if( args.Action == DataChangedAction.Replace )
        ChildDataReplaced( (DataPath)args.OldItem, (DataPath)args.NewItem );
      else if( args.Action == DataChangedAction.ItemChanged )
        ChildDataItemChanged( args.ItemChangedInfo );
      else
        throw new NotSupportedException();

      base.ChildDataChanged( args );
    }

    /// <summary>
    /// Applies one insertion and/or removal to the list and adjusts the first item offset and total
    /// count. For each side, false means no item, true means an item that exists, and null means
    /// unknown; indexes are list positions, Int32.MinValue for before the cache, Int32.MaxValue for
    /// after it, or null when no position could be found.
    /// </summary>
    internal void HandleItemChangeCore( bool? haveOldItem, int? oldIndex, bool? haveNewItem, int? newIndex, DataPath newItem )
    {
      if( haveOldItem == false )
        oldIndex = null;

      if( haveNewItem == false )
        newIndex = null;

      // A real list index proves the item exists, so a null flag becomes true; a tag leaves the
      // flag as passed.
      if( oldIndex != null )
      {
        if( oldIndex != Int32.MinValue && oldIndex != Int32.MaxValue )
          haveOldItem = true;
      }

      if( newIndex != null )
      {
        if( newIndex != Int32.MinValue && newIndex != Int32.MaxValue )
          haveNewItem = true;
      }

      lock( SyncRoot )
      {
        // Tags never satisfy this range check, so items outside the cache are counted but not
        // stored.
        if( newIndex != null && newIndex >= 0 && newIndex <= m_cachedItems.Count )
        {
          // Add item in the list.
          m_cachedItems.Insert( newIndex.Value, newItem );

          if( oldIndex != null && oldIndex != Int32.MinValue && oldIndex != Int32.MaxValue && oldIndex >= newIndex )
          {
            // If we added an item before an eventual removed item, offset
            // by one the old item index since we just added an item before us.
            oldIndex = oldIndex + 1;
          }
        }

        // The range check also skips the tags and indexes past the list end.
        if( oldIndex != null && oldIndex >= 0 && oldIndex < m_cachedItems.Count )
        {
          // Remove item from the list.
          m_cachedItems.RemoveAt( oldIndex.Value );
        }

        RelativeOffset cacheFirstItemOffset = null;
        EstimateInt64 totalCount = null;

        // An emptied cache has no first item, so its offset is cleared rather than adjusted.
        if( m_cachedItems.Count == 0 )
        {
          ClearItemCountEstimates();
        }
        else if( m_firstItemOffset != null )
        {
          // An existing item without a position, or an unknown flag, means the shift of the first
          // item can't be known, so the stored offset is kept only as an estimate.
          if( ( haveOldItem == true && oldIndex == null ) ||
              ( haveNewItem == true && newIndex == null ) ||
              ( haveOldItem == null || haveNewItem == null ) )
          {
            // We don't have all the required information in order to adjust the item offset.
            cacheFirstItemOffset = m_firstItemOffset.ToEstimate();
          }
          else
          {
            var adjust = 0;
            // Counted from the start, only items before the cache (negative index) move the first
            // item; counted from the end, only items at or after it do. Removing a MinValue-tagged
            // item when counting from the start gives adjust = -1.
            var atStart = ( m_firstItemOffset.ReferencePosition == ReferencePoint.BeforeFirst );

            if( haveOldItem == true )
            {
              // Adjust the first item offset only if the removed item affected the offset.
              var affected = ( ( ( oldIndex.Value < 0 ) == atStart ) );
              if( affected )
                adjust--;
            }

            if( haveNewItem == true )
            {
              // Adjust the first item offset only if the new item affected the offset.
              var affected = ( ( newIndex.Value < 0 ) == atStart );
              if( affected )
                adjust++;
            }

            if( adjust != 0 )
            {
              // When adjust is zero the offset stays null, which UpdateCountInformation treats as
              // no change.
              cacheFirstItemOffset = m_firstItemOffset + adjust;
            }
          }
        }

        if( m_totalItemCount != null )
        {
          if( haveOldItem == null || haveNewItem == null )
          {
            totalCount = m_totalItemCount.ToEstimate();
          }
          else
          {
            // Replacement leaves the total unchanged; a lone removal gives total - 1 and a lone
            // addition total + 1.
            if( haveOldItem != haveNewItem )
            {
              totalCount = ( haveOldItem.Value ? m_totalItemCount - 1 : m_totalItemCount + 1 );
            }
          }
        }

        this.UpdateCountInformation( cacheFirstItemOffset, totalCount );
      }
    }

    /// <summary>
    /// Scans for the first cached item that sorts after the new one. Index 0 when the cache isn't
    /// proven to start the data becomes Int32.MinValue, and the list end without a proven end
    /// becomes Int32.MaxValue, because the real position lies somewhere outside the cache.
    /// </summary>
    internal int GetInsertIndex( DataSourceContext context, DataPath item )
    {
      int index;
      lock( SyncRoot )
      {
        // Callers check for an empty cache first; an empty list throws DataInternalException.
        if( m_cachedItems.Count == 0 )
        {
          // There is no item in the cache. That should never be called this way.
          throw new DataInternalException();
        }

        for( index = 0; index < m_cachedItems.Count; index++ )
        {
          if( m_compareHelper.Compare( context, item, m_cachedItems[index] ) < 0 )
          {
            // This item needs to be insterted before the item at this index.
            break;
          }
        }

        // Return tags when the item is before or after existing items and the cache is not at the start or the end.
        if( index == 0 && !this.IsCacheAtStart )
        {
          index = Int32.MinValue;
        }
        else if( index == m_cachedItems.Count && !this.IsCacheAtEnd )
        {
          index = Int32.MaxValue;
        }
      }
      return index;
    }

    /// <summary>
    /// Looks the item up by list equality; when absent, one comparison with cached item 0 picks
    /// MinValue if it sorts before it and MaxValue otherwise.
    /// </summary>
    internal int GetRemoveIndex( DataSourceContext context, DataPath item )
    {
      int index;
      lock( SyncRoot )
      {
        if( m_cachedItems.Count == 0 )
        {
          // There is no item in the cache. That should never be called this way.
          throw new DataInternalException();
        }

        index = m_cachedItems.IndexOf( item );
        if( index == -1 )
        {
          // The item is before or after existing items.
          index = ( m_compareHelper.Compare( context, item, m_cachedItems[0] ) < 0 ? Int32.MinValue : Int32.MaxValue );
        }
      }
      return index;
    }

    /// <summary>
    /// Finds the index for a modified changed item.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="itemChangedInfo"></param>
    /// <returns>The index of the modified item, it it is contained in the cache</returns>
    internal int? GetModifiedItemIndexInfo( DataSourceContext context, ItemChangedInfo itemChangedInfo )
    {
      // Returns the modified item's list index, or a tag placing it before or after the cache, or
      // null when its old position can't be worked out.
      if( CachedItems.Count == 0 )
      {
        // There is no item in the cache. That should never be called this way.
        throw new DataInternalException();
      }

      int? index;
      lock( SyncRoot )
      {
        index = GetModifiedItemIndex( (DataPath)itemChangedInfo.Target );

        if( index == -1 )
        {
          // An item absent from a cache proven to begin the data must lie after it, and one absent
          // from a cache proven to end the data must lie before it.
          if( IsCacheAtStart )
          {
            index = int.MaxValue;
          }
          else if( IsCacheAtEnd )
          {
            index = int.MinValue;
          }
        }

        if( index == -1 )
        {
          index = null;
          var target = (DataPath)itemChangedInfo.Target;

          // Walks the sort members in order, comparing the item's pre-change value (or current
          // value if that member didn't change) with cached item 0; the first unequal member
          // decides the side, like a lexicographic compare.
          foreach( var sortDescription in context.GetCurrentCompleteSortOrder() )
          {
            var name = sortDescription.PropertyName;
            var isDescending = sortDescription.Direction == ListSortDirection.Descending;
            var firstItem = m_cachedItems[0];

            var firstItemValue = m_itemHelper.GetMemberValue( context, name, firstItem );

            int compareResult;

            if( !itemChangedInfo.GetIsValueChanged( sortDescription ) )
            {
              var modifiedItemValue = m_itemHelper.GetMemberValue( context, name, target );
              compareResult = m_compareHelper.Compare( context, name, modifiedItemValue, firstItemValue );
            }
            else if( !itemChangedInfo.TryGetOldValue( sortDescription, out object oldValue ) )
            {
              // The old value of a changed sort member is unknown, so no side can be proven and
              // the index stays null.
              break;
            }
            else
            {
              compareResult = m_compareHelper.Compare( context, name, oldValue, firstItemValue );
            }

            // We found a sort member which is different from this changed item, and for which
            // we can prove we're out of the range of the cache.
            if( compareResult != 0 )
            {
              // A descending member reverses the comparison, so a smaller value means the item
              // sorts after the first cached item.
              if( isDescending )
                compareResult = -compareResult;

              index = compareResult < 0 ? Int32.MinValue : Int32.MaxValue;
              break;
            }
          }
        }
      }
      return index;
    }

    /// <summary>
    /// Virtual so derived classes can locate the item by other means than list equality.
    /// </summary>
    internal virtual int GetModifiedItemIndex( DataPath item )
    {
      lock( SyncRoot )
      {
        return m_cachedItems.IndexOf( item );
      }
    }

    /// <summary>
    /// Maps a source position to a list index: -1 stands for BeforeFirst and Count for AfterLast,
    /// but only when the cache is proven to reach that limit. Null means the cache can't locate the
    /// position.
    /// </summary>
    protected virtual int? FindIndex( DataSourceContext context, SourcePosition sourcePosition, long moveCount, int fetchCount )
    {
      if( sourcePosition == null )
        throw new ArgumentNullException( "sourcePosition" );

      if( sourcePosition.IsBeforeFirst )
      {
        if( IsCacheAtStart )
          return -1;
      }
      else if( sourcePosition.IsAfterLast )
      {
        lock( SyncRoot )
        {
          if( IsCacheAtEnd )
            return m_cachedItems.Count;
        }
      }
      else if( sourcePosition is ItemPosition )
      {
        var itemPosition = (ItemPosition)sourcePosition;
        var targetItem = (DataPath)itemPosition.Item;
        return this.FindIndex( context, targetItem, moveCount, fetchCount );
      }
      else if( sourcePosition is SortPosition )
      {
        var sortPosition = (SortPosition)sourcePosition;
        return this.FindIndex( context, sortPosition, moveCount, fetchCount );
      }

      return null;
    }

    /// <summary>
    /// Tries list equality first, then a binary search by sort order; a miss gives the insertion
    /// point, which AdjustFindIndex turns into an index or null.
    /// </summary>
    protected virtual int? FindIndex( DataSourceContext context, DataPath targetItem, long moveCount, int fetchCount )
    {
      lock( SyncRoot )
      {
        if( m_cachedItems.Count == 0 ||
            !this.MatchCurrentContext( context ) )
        {
          return null;
        }

        var index = m_cachedItems.IndexOf( targetItem );
        if( index >= 0 )
          return index;

        // BinarySearch relies on the list being sorted by the same comparer under this context.
        index = m_cachedItems.BinarySearch( targetItem, new ItemComparer( context, m_compareHelper ) );
        if( index >= 0 )
          return index;

        // The complement of a negative BinarySearch result is the index of the first item after
        // the target.
        index = ~index;
        return AdjustFindIndex( index, moveCount, fetchCount, true );
      }
    }

    /// <summary>
    /// The sort position is located with a sentinel item that SortPositionComparer replaces with
    /// the sort values.
    /// </summary>
    protected virtual int? FindIndex( DataSourceContext context, SortPosition sortPosition, long moveCount, int fetchCount )
    {
      lock( SyncRoot )
      {
        if( m_cachedItems.Count == 0 ||
            !this.MatchCurrentContext( context ) )
        {
          return null;
        }

        var comparer = new SortPositionComparer( context, m_compareHelper, sortPosition );
        var index = m_cachedItems.BinarySearch( comparer.Target, comparer );
        if( index >= 0 )
          return index;

        index = ~index;
        // A sort position naming a value for every sort member pins an exact place; a partial one
        // can match a run of items whose bounds the cache may not hold.
        var itemPrecise = ( context.GetCurrentCompleteSortOrder().Count() == sortPosition.SortValues.Count );
        return AdjustFindIndex( index, moveCount, fetchCount, itemPrecise );
      }
    }

    /// <summary>
    /// An insertion point at either list edge lies outside the cached range unless the position is
    /// exact and the cache is proven to reach that edge. Otherwise a forward move, or a backward
    /// fetch with no move, starts from the item just before the insertion point: a target between
    /// indexes 2 and 3 gives 2, so moving by 1 lands on index 3.
    /// </summary>
    protected int? AdjustFindIndex( int index, long moveCount, int fetchCount, bool isItemPrecise )
    {
      if( ( index == 0 && ( !isItemPrecise || !IsCacheAtStart ) ) ||
          ( index == m_cachedItems.Count && ( !isItemPrecise || !IsCacheAtEnd ) ) )
      {
        return null;
      }

      if( moveCount > 0 || ( moveCount == 0 && fetchCount < 0 ) )
        return ( index - 1 );

      return index;
    }
    #endregion

    /// <summary>
    /// The flag is set before flushing so any child call that completes afterwards is not merged
    /// into the emptied cache.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // Setting so to prevent later caching of objects being terminated.
      m_disposed = true;

      if( disposing )
      {
        this.FlushCache( 0, false );
      }

      base.Dispose( disposing );
    }

    /// <summary>
    /// The top limit caps removals from the start and the rest come from the end: removing 10 with
    /// a limit of 4 takes 4 from the start and 6 from the end.
    /// </summary>
    protected virtual void TrimCache( int removeCount, int topLimitIndex, out int removeFromStart, out int removeFromEnd )
    {
      removeFromStart = 0;
      removeFromEnd = 0;
      removeFromStart = Math.Min( topLimitIndex, removeCount );
      removeFromEnd = removeCount - removeFromStart;
    }

    #region IAsyncEnumerator Members

    /// <summary>
    /// The context is resolved before the lookup so the key matches the one stored by
    /// EndGetStatValues; a hit completes synchronously, a miss forwards to the base enumerator.
    /// </summary>
    public override IAsyncResult BeginGetStatValues( StatParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      var context = this.GetContext( parameters );
      parameters = new StatParameters( parameters.StatFunctions, parameters.TargetPath, context );

      var asyncResult = new ContextAsyncResult( GetStatValuesCallId, userCallback, asyncState );
      asyncResult.CallContext = parameters;

      StatResults statResults;

      bool hasStatResults = false;
      lock( SyncRoot )
      {
        hasStatResults = m_cachedStatResults.TryGetValue( parameters, out statResults );
      }

      if( hasStatResults )
      {
        asyncResult.StartSync( statResults );
      }
      else
      {
        asyncResult.Start( ( callback, state ) => base.BeginGetStatValues( parameters, callback, state ), ( parentAr, childAr ) => { return new DependentCallResult( base.EndGetStatValues( childAr ) ); } );
      }

      return asyncResult;
    }

    public override StatResults EndGetStatValues( IAsyncResult asyncResult )
    {
      // Synchronous hits are also stored here; the first result stored for a key wins.
      asyncResult.ValidateCallEnd( GetStatValuesCallId );

      var result = asyncResult.GetCallResult<StatResults>();
      var parameters = (StatParameters)( (ContextAsyncResult)asyncResult ).CallContext;

      lock( SyncRoot )
      {
        if( !m_cachedStatResults.ContainsKey( parameters ) )
        {
          m_cachedStatResults.Add( parameters, result );
        }
      }

      return result;
    }

    /// <summary>
    /// Answers from the cache when it can, otherwise starts a child request for what the cache
    /// couldn't provide and keeps the cache's partial answer on the async result for
    /// CombineResults.
    /// </summary>
    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      CheckMoveAndFetchParameters( parameters.ExpectedMoveCount, parameters.ExpectedFetchCount );

      var context = this.GetContext( parameters );
      parameters = parameters.CreateWithNewContext( context );

      var asyncResult = new CacheJumpAsyncResult( JumpMoveAndFetchCallId, userCallback, asyncState, parameters );

      long cacheMove;
      IList<DataPath> cachedPage;
      SourcePosition cacheEndPosition;
      int? cacheSourcePositionIndex;
      bool cacheComplete;
      RelativeOffset cacheEndPositionOffset;
      EstimateInt64 cacheTotalCount;

      bool complete;

      lock( SyncRoot )
      {
        // Estimate copies of the stored offset and count are passed in, so UpdateCountInformation
        // keeps the exact values only where the copies would lose a proven limit.
        this.UpdateCountInformation( m_firstItemOffset.ToEstimate(), m_totalItemCount.ToEstimate() );
        complete = this.CacheJumpMoveAndFetch( parameters, out cacheMove, out cachedPage, out cacheEndPosition, out cacheSourcePositionIndex, out cacheComplete, out cacheEndPositionOffset, out cacheTotalCount );
      }

      // The cache answered the whole request, so the result is delivered synchronously.
      if( cacheComplete )
      {
        asyncResult.StartSync( new JumpMoveAndFetchResult<DataPath>( asyncResult, cacheMove, cachedPage, complete, cacheEndPosition, cacheEndPositionOffset, cacheTotalCount ) );
        return asyncResult;
      }

      var childMove = parameters.ExpectedMoveCount;
      var childFetch = parameters.ExpectedFetchCount;
      var childApproximateMove = parameters.ApproximateMove;
      var childFetchStart = parameters.SourcePosition;

      // With a partial page, the child starts at the last cached item, moves one unit past it and
      // fetches the rest: a forward fetch of 10 with 4 cached asks the child for move 1, fetch 6.
      if( cachedPage != null )
      {
        var fetchUnit = DataUtils.GetUnit( asyncResult.ExpectedFetchCount );

        childMove = fetchUnit;
        childFetch -= ( cachedPage.Count * fetchUnit );
        childFetchStart = cacheEndPosition;
      }
      else if( cacheMove != 0 )
      {
        childMove -= cacheMove;
        childFetchStart = cacheEndPosition;
      }

      asyncResult.CacheData = cachedPage;
      asyncResult.CacheMove = cacheMove;
      asyncResult.CacheEndPositionOffset = cacheEndPositionOffset;
      asyncResult.CacheTotalCount = cacheTotalCount;

      // The child receives the resolved context, so its result can later be matched against the
      // current context in MergeResult.
      asyncResult.Start( ( callback, state ) => this.BeginChildJumpMoveAndFetch( new JumpMoveAndFetchParameters( childFetchStart, childMove, childFetch, childApproximateMove, context ), callback, state ), null );
      return asyncResult;
    }

    /// <summary>
    /// Virtual so derived classes can change how the child request is issued.
    /// </summary>
    protected virtual JumpMoveAndFetchAsyncResult BeginChildJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      return this.ChildEnumeratorTyped.BeginJumpMoveAndFetch( parameters, userCallback, asyncState );
    }

    /// <summary>
    /// Joins the cache's partial answer with the child's result: items are appended in fetch order,
    /// the move is the cache move plus the child move, and the end offset is rebuilt from the
    /// cache's end offset when the child returns none.
    /// </summary>
    private JumpMoveAndFetchResult<DataPath> CombineResults( CacheJumpAsyncResult cacheAsyncResult, JumpMoveAndFetchResult<DataPath> childResult )
    {
      var childData = cacheAsyncResult.CacheData as List<DataPath>;
      if( childData == null && cacheAsyncResult.CacheData != null )
        childData = new List<DataPath>( cacheAsyncResult.CacheData );

      // The internal enumerator may not implement IAsyncListEnumerator. So, there is a chance the move could not
      // be calculated correctly; so we make certain here.

      long? actualMove = null;

      // If the cache performed the whole move, the child only moved one unit to step past the
      // cached page, so the cache move alone is the answer.
      if( cacheAsyncResult.CacheMove != cacheAsyncResult.ExpectedMoveCount )
      {
        if( childResult.ActualMoveCount != null )
          actualMove = cacheAsyncResult.CacheMove + childResult.ActualMoveCount.Value;
      }
      else
        actualMove = cacheAsyncResult.CacheMove;

      // Combine the results.
      ICollection<DataPath> fetchedItems = null;
      if( childData != null )
      {
        if( childResult.FetchedItems != null )
          childData.AddRange( childResult.FetchedItems );

        fetchedItems = childData;
      }
      else
        fetchedItems = childResult.FetchedItems;

      RelativeOffset endPositionOffset = null;
      EstimateInt64 totalCount = null;

      // The child gave no end offset, so it is derived from the cache's end offset plus the
      // child's fetch displacement and either its actual move or the one unit it stepped.
      if( childResult.EndPositionOffset == null &&
          ( childResult.ActualMoveCount != null || cacheAsyncResult.CacheMove == cacheAsyncResult.ExpectedMoveCount ) )
      {
        long offsetValue = childResult.GetFetchDisplacement();

        if( cacheAsyncResult.CacheMove != cacheAsyncResult.ExpectedMoveCount )
          offsetValue += childResult.ActualMoveCount.Value;
        else
          offsetValue += childResult.GetFetchUnit();

        endPositionOffset = DataUtils.CalculateRelativeOffset( cacheAsyncResult.CacheEndPositionOffset, offsetValue );
      }
      else
        endPositionOffset = childResult.EndPositionOffset;

      if( childResult.TotalCount != null )
        totalCount = childResult.TotalCount;
      else
        totalCount = cacheAsyncResult.CacheTotalCount;

      return new JumpMoveAndFetchResult<DataPath>( cacheAsyncResult, actualMove, fetchedItems, childResult.Result, childResult.EndPositionObject, endPositionOffset, totalCount );
    }

    /// <summary>
    /// Synchronous results return straight away; otherwise the child call is ended, its data merged
    /// under the lock, the cache trimmed and the combined result returned.
    /// </summary>
    public override JumpMoveAndFetchResult<DataPath> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult )
    {
      if( m_disposed )
        return null;

      jumpMoveAndFetchAsyncResult.ValidateCallEnd( JumpMoveAndFetchCallId );

      var cacheAsyncResult = (CacheJumpAsyncResult)jumpMoveAndFetchAsyncResult;
      var cachedResult = cacheAsyncResult.GetCallResult<JumpMoveAndFetchResult<DataPath>>();
      if( cachedResult != null )
        return cachedResult;

      var result = this.ChildEnumeratorTyped.EndJumpMoveAndFetch( (JumpMoveAndFetchAsyncResult)cacheAsyncResult.LastIAsyncResult );

      lock( SyncRoot )
      {
        if( this.MergeResult( cacheAsyncResult.Context, result ) )
        {
          if( result.FetchedItems != null &&
              result.FetchedItems.Count != 0 )
          {
            // The top limit lets a forward fetch trim from the start, keeping the freshly fetched
            // tail, and a backward fetch trim from the end.
            var indexKeep = ( jumpMoveAndFetchAsyncResult.IsFetchingForward() ? m_cachedItems.Count - 1 : 0 );
            this.TrimCache( indexKeep );
          }
        }
      }

      return this.CombineResults( cacheAsyncResult, result );
    }

    /// <summary>
    /// Resolves the request against the list. The return value is the result flag for the move and
    /// fetch, while the complete out value tells whether the cache alone answered it; when the
    /// position can't be found, it reports no move, no data and the original position so the child
    /// can take over.
    /// </summary>
    protected bool CacheJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, out long actualMoveCount, out IList<DataPath> fetchedItems, out SourcePosition endPosition, out int? sourcePositionIndex, out bool complete, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
    {
      // Copy the parameters, so that we can change their values if we need to.
      var position = parameters.SourcePosition;
      var moveCount = parameters.ExpectedMoveCount;
      var fetchCount = parameters.ExpectedFetchCount;

      var context = this.GetContext( parameters );

      sourcePositionIndex = null;

      bool fetchComplete;

      lock( SyncRoot )
      {
        // We can fetch the data from the cache if the position, moveCount and fetchCount
        // are only in the cache.

        if( this.MatchCurrentContext( context ) )
        {
          sourcePositionIndex = this.FindIndex( context, position, moveCount, fetchCount );
        }

        // An empty cache that isn't proven to hold the whole data set can't answer, even when a
        // limit position was located.
        if( ( sourcePositionIndex == null ) ||
            ( m_cachedItems.Count == 0 && !IsCacheComplete ) ) // This is for empty sets.
        {
          // The cache simply cannot answer the move and fetch. We pass the basic (but accurate) information for the child enumerator.

          actualMoveCount = 0;
          fetchedItems = null;
          endPosition = position;
          fetchComplete = true;
          complete = false;
          endPositionOffset = null;
          totalCount = m_totalItemCount;
        }
        else
        {
          fetchComplete = this.FetchCacheData( sourcePositionIndex.Value, moveCount, fetchCount, out actualMoveCount, out fetchedItems, out endPosition, out endPositionOffset, out totalCount );

          // A null end position means the request starts outside the cache in the direction of
          // travel.
          if( endPosition == null )
          {
            endPosition = position;
            complete = false;
          }
          else
          {
            // Reaching BeforeFirst or AfterLast, or fetching the full count, means no child call
            // is needed.
            complete = endPosition.IsOutOfBound;

            if( !complete )
              complete = ( fetchedItems != null ) ? ( fetchedItems.Count == Math.Abs( fetchCount ) ) : false;
            else
              complete = true;
          }
        }
      }

      return fetchComplete;
    }

    /// <summary>
    /// Yes when the exact limit offset places the boundary at cached item 0 (start) or within the
    /// cached count (end); the first item fourth from the end with four cached items is at the end.
    /// Without an exact value the state is Maybe.
    /// </summary>
    private static CachePositionState CalculateCacheLimitPosition( bool atStartPosition, int cacheCount, RelativeOffset offset, EstimateInt64 totalCount )
    {
      var limitOffset = CalculateLimitOffset( atStartPosition, offset, totalCount );

      var state = CachePositionState.Maybe;

      if( ( limitOffset != null ) && ( limitOffset.IsEstimate == false ) )
      {
        if( atStartPosition )
          state = ( limitOffset.Value <= 1 ) ? CachePositionState.Yes : CachePositionState.No;
        else
          state = ( limitOffset.Value <= cacheCount ) ? CachePositionState.Yes : CachePositionState.No;
      }
      return state;
    }

    private CachePositionState CalculateCacheLimitPosition( bool atStartPosition )
    {
      lock( SyncRoot )
      {
        return CalculateCacheLimitPosition( atStartPosition, m_cachedItems.Count, m_firstItemOffset, m_totalItemCount );
      }
    }

    /// <summary>
    /// Returns the first item's position counted from the requested end: the offset itself if it
    /// counts from that end, otherwise total - offset + 1 when the total is known, and null
    /// otherwise.
    /// </summary>
    private static EstimateInt64 CalculateLimitOffset( bool beforeFirstOffset, RelativeOffset providedOffset, EstimateInt64 totalCount )
    {
      EstimateInt64 limitOffset = null;

      if( providedOffset != null )
      {
        if( ( providedOffset.ReferencePosition == ReferencePoint.BeforeFirst && beforeFirstOffset != false ) ||
            ( providedOffset.ReferencePosition != ReferencePoint.BeforeFirst && !beforeFirstOffset ) )
        {
          limitOffset = providedOffset.EstimateValue;
        }
        else if( totalCount != null )
        {
          limitOffset = totalCount - providedOffset.EstimateValue + 1;
        }
      }
      return limitOffset;
    }

    /// <summary>
    /// Returns false without touching the cache when the result was produced under another context.
    /// </summary>
    private bool MergeResult( DataSourceContext context, JumpMoveAndFetchResult<DataPath> result )
    {
      if( !this.MatchCurrentContext( context ) )
      {
        // The context has changed, we must not update the cache at this point.
        return false;
      }

      EstimateInt64 fetchedItemStartIndex = null;

      RelativeOffset firstItemOffset = null;
      this.ExtractIndexes( context, result, out fetchedItemStartIndex, out firstItemOffset );

      // When we don't have a start index or it's an estimate, we use the simplest, less perfomant way of merging.
      if( fetchedItemStartIndex == null || fetchedItemStartIndex.IsEstimate )
      {
        // A start index that is unknown or estimated can't be aligned with the list, so a
        // non-empty page replaces the whole cache.
        if( result.FetchedItems != null &&
            result.FetchedItems.Count > 0 )
        {
          // We replace the entire cache with the fetched data.
          this.ReplaceCache( result );
          return true;
        }
      }

      // We update the count informations once and for all because we are going to clear the cache if we have cachable pages to merge.
      this.UpdateCountInformation( firstItemOffset, result.TotalCount );

      if( result.FetchedItems != null &&
          result.FetchedItems.Count > 0 )
      {
        var items = result.FetchedItems.ToList();

        // From here the start index is exact, so the page is aligned with the list and merged in.
        var itemIndex = Convert.ToInt32( fetchedItemStartIndex.Value );

        // Backward pages arrive in descending order; the start index points at the first fetched
        // item, which is the last in sort order, so a backward page of 4 whose first item is at
        // index 10 covers indexes 7 to 10.
        if( !result.IsFetchingForward() )
        {
          itemIndex -= result.FetchedItems.Count - 1;
          items.Reverse();
        }

        this.MergeItems( itemIndex, items );
      }
      return true;
    }

    /// <summary>
    /// Finds a pivot — a cached item whose distance to the result's end position is known — and
    /// derives from it the list index of the first fetched item and a new first item offset. Pivots
    /// are tried in order: the first fetched item, the last fetched item, the end item, then the
    /// source position after a known move.
    /// </summary>
    protected void ExtractIndexes( DataSourceContext context, JumpMoveAndFetchResult<DataPath> result, out EstimateInt64 fetchedItemStartIndex, out RelativeOffset firstItemOffset )
    {
      fetchedItemStartIndex = null;
      firstItemOffset = null;

      lock( SyncRoot )
      {
        if( m_cachedItems.Count == 0 ||
            !this.MatchCurrentContext( context ) )
        {
          return;
        }

        var hasFetchedItems = result.FetchedItems != null && result.FetchedItems.Count > 0;

        int? pivotIndex = null;
        EstimateInt64 pivotOffset = null;

        if( hasFetchedItems )
        {
          var fetchedItemsIndex = m_cachedItems.IndexOf( result.FetchedItems.First() );
          if( fetchedItemsIndex >= 0 )
          {
            pivotIndex = fetchedItemsIndex;
            pivotOffset = result.GetFetchDisplacement();
            fetchedItemStartIndex = fetchedItemsIndex;
          }
        }

        if( pivotIndex == null )
        {
          if( hasFetchedItems && result.FetchedItems.Count > 1 )
          {
            var fetchedItemsIndex = m_cachedItems.IndexOf( result.FetchedItems.Last() );
            if( fetchedItemsIndex >= 0 )
            {
              pivotIndex = fetchedItemsIndex;
              pivotOffset = ( !result.Result ? result.GetFetchUnit() : 0 );
              // Counting back from the last fetched item: five forward items whose last is at
              // index 8 start at 8 - 4 = 4.
              fetchedItemStartIndex = -( ( result.FetchedItems.Count - 1 ) * result.GetFetchUnit() ) + fetchedItemsIndex;
            }
          }
        }

        if( pivotIndex == null && result.EndPositionObject is ItemPosition )
        {
          // We need to determine the previous position, since end position is exclusive.

          var fetchCount = ( result.ExpectedFetchCount != 0 ? -result.GetFetchUnit() : -result.GetMoveUnit() );

          pivotIndex = this.FindIndex( context, result.EndPositionObject, 0, fetchCount );
          if( pivotIndex != null )
          {
            pivotOffset = 0;
            if( hasFetchedItems && fetchedItemStartIndex != null )
            {
              fetchedItemStartIndex = pivotIndex.Value - result.GetFetchDisplacement();
            }
          }
        }

        if( pivotIndex == null )
        {
          // A reported move, or an expected move of exactly one unit, gives a distance from the
          // source position that can serve as the pivot offset.
          if( result.ActualMoveCount != null || Math.Abs( result.ExpectedMoveCount ) == 1 ) // if moved at least one item
          {
            pivotIndex = this.FindIndex( context, result.SourcePosition, result.ExpectedMoveCount, result.ExpectedFetchCount );

            if( pivotIndex != null )
            {
              var testMoveCount = result.ActualMoveCount;
              if( testMoveCount == null && Math.Abs( result.ExpectedMoveCount ) == 1 )
                testMoveCount = result.ExpectedMoveCount;

              if( testMoveCount != null )
              {
                // An approximate nonzero move only yields an estimated distance, and then no start
                // index is derived.
                var isEstimate = ( ( result.ExpectedMoveCount != 0 ) && result.ApproximateMove );

                pivotOffset = new EstimateInt64( testMoveCount.Value + result.GetFetchDisplacement(), isEstimate );

                if( !isEstimate && result.FetchedItems != null )
                  fetchedItemStartIndex = pivotIndex.Value + testMoveCount.Value;
              }
            }
          }
        }

        // The end position's list index is pivot index plus pivot offset; counting from the start,
        // an end position 20th from the start at list index 5 puts cached item 0 at 15th, and
        // counting from the end the index is added instead.
        if( pivotIndex != null && pivotOffset != null && result.EndPositionOffset != null )
        {
          var increment = pivotIndex.Value + pivotOffset.Value;
          var isEstimate = pivotOffset.IsEstimate | result.EndPositionOffset.IsEstimate;

          if( result.EndPositionOffset.ReferencePosition == ReferencePoint.BeforeFirst )
            increment = -increment;

          firstItemOffset = new RelativeOffset( new EstimateInt64( ( result.EndPositionOffset.Value + increment ), isEstimate ), result.EndPositionOffset.ReferencePosition );
        }
      }
    }

    /// <summary>
    /// Clears the list and stores the page in ascending order. Forward pages take their first item
    /// offset from the end offset shifted back by the fetch displacement; backward pages start at
    /// their last item, so the end offset is used, moved one step when the result flag is false.
    /// </summary>
    private void ReplaceCache( JumpMoveAndFetchResult<DataPath> result )
    {
      var hasFetchedItems = ( result.FetchedItems != null ) && ( result.FetchedItems.Count > 0 );

      m_cachedItems.Clear();

      this.ClearItemCountEstimates();

      if( result.TotalCount != null )
      {
        m_totalItemCount = result.TotalCount;
      }

      if( !hasFetchedItems )
        return;

      if( result.IsFetchingForward() )
      {
        m_cachedItems.AddRange( result.FetchedItems );
        m_firstItemOffset = DataUtils.CalculateRelativeOffset( result.EndPositionOffset, -result.GetFetchDisplacement() );
      }
      else
      {
        m_cachedItems.AddRange( result.FetchedItems.Reverse() );
        m_firstItemOffset = result.EndPositionOffset;

        if( !result.Result )
          this.AdjustFirstItemOffset( 1 );
      }
    }

    /// <summary>
    /// Merges data whose first item belongs at startInsertionIndex in current list coordinates,
    /// which may be negative. A page that neither overlaps nor touches the list replaces it;
    /// otherwise cached items are overwritten, the tail appended and the head prepended.
    /// </summary>
    private void MergeItems( int startInsertionIndex, List<DataPath> data )
    {
      if( data == null )
        throw new ArgumentNullException( "data" );

      if( data.Count == 0 )
        return;

      var endInsertionIndex = startInsertionIndex + data.Count; // Exclusive.

      var adjustOffsetDelta = 0;

      int currentStartIndex;

      // A page ending before index -1 leaves a gap before the list and one starting past Count
      // leaves a gap after it, so the items can't be joined; a page ending exactly at 0 or
      // starting at Count is adjacent and merged.
      if( endInsertionIndex <= -1 || startInsertionIndex > m_cachedItems.Count )
      {
        // The feteched data does not match with the cached items at all.
        m_cachedItems.Clear();
        m_cachedItems.AddRange( data );
        currentStartIndex = startInsertionIndex;
      }
      else
      {
        // Some of the data to be merged overlap with the cached items.
        currentStartIndex = Math.Min( startInsertionIndex, 0 );

        // Update existing items.
        var overwriteStartIndex = Math.Max( startInsertionIndex, 0 );
        var overwriteEndIndex = Math.Min( endInsertionIndex, m_cachedItems.Count );
        for( var index = overwriteStartIndex; index < overwriteEndIndex; index++ )
        {
          m_cachedItems[index] = data[index - startInsertionIndex];
        }

        // Add new items from the current list end to the fetched list end.
        if( endInsertionIndex > m_cachedItems.Count )
        {
          // With 5 cached items and a page at indexes 3 to 6, the first two page items overwrite
          // indexes 3 and 4, then data from index 5 - 3 = 2 onward, 7 - 5 = 2 items, is appended.
          var startCopyIndex = m_cachedItems.Count - startInsertionIndex;
          var count = endInsertionIndex - m_cachedItems.Count;
          m_cachedItems.AddRange( data.GetRange( startCopyIndex, count ) );
        }

        // Insert new items from the start of the fetched list to the current list start.
        if( startInsertionIndex < 0 )
        {
          // With a page starting at -2, its first two items are placed ahead of the old list; that
          // must happen after the appends, which index the list by its old coordinates.
          m_cachedItems.InsertRange( 0, data.GetRange( 0, -startInsertionIndex ) );
        }
      }

      // Adjust the first item offset.
      this.AdjustFirstItemOffset( currentStartIndex - adjustOffsetDelta );
    }

    /// <summary>
    /// Trims only when the list exceeds CacheSize; items removed from the start shift the first
    /// item offset by their count, while removals from the end leave it unchanged.
    /// </summary>
    private void TrimCache( int topLimitIndex )
    {
      if( m_cachedItems.Count <= this.CacheSize )
        return;

      var removeCount = m_cachedItems.Count - this.CacheSize;

      // Determine number of items that needs to be removed from the start and from the end.
      int removeFromStart, removeFromEnd;
      TrimCache( removeCount, topLimitIndex, out removeFromStart, out removeFromEnd );

      // Remove from the start.
      if( removeFromStart > 0 )
      {
        m_cachedItems.RemoveRange( 0, removeFromStart );
        this.AdjustFirstItemOffset( removeFromStart );
      }

      // Remove from the end.
      if( removeFromEnd > 0 )
      {
        m_cachedItems.RemoveRange( m_cachedItems.Count - removeFromEnd, removeFromEnd );
      }

      m_cachedItems.TrimExcess();
    }

    /// <summary>
    /// Shifts the stored first item offset by a number of items through
    /// DataUtils.CalculateRelativeOffset.
    /// </summary>
    protected void AdjustFirstItemOffset( long referenceOffset )
    {
      lock( SyncRoot )
      {
        m_firstItemOffset = DataUtils.CalculateRelativeOffset( m_firstItemOffset, referenceOffset );
      }
    }

    /// <summary>
    /// Only the first item offset is cleared; the total count stays as stored.
    /// </summary>
    private void ClearItemCountEstimates()
    {
      m_firstItemOffset = null;
    }

    /// <summary>
    /// Serves a move and fetch from the list, with startIndex possibly -1 or Count for the limit
    /// positions. The return value is the result flag: false when the move or fetch ran into a
    /// proven limit. A null end position means the request starts outside the cache in its
    /// direction of travel.
    /// </summary>
    private bool FetchCacheData(
          int startIndex, long moveCount, int fetchCount,
          out long actualMove, out IList<DataPath> data, out SourcePosition endPosition,
          out RelativeOffset endPositionOffset,
          out EstimateInt64 totalCount )
    {
      data = null;
      endPositionOffset = null;
      totalCount = m_totalItemCount;

      endPosition = null;
      var cacheAtStart = IsCacheAtStart;
      var cacheAtEnd = IsCacheAtEnd;

      var complete = true;

      //If the whole data set is contained in the cache, we do not need to query the data source
      if( cacheAtEnd && cacheAtStart )
      {
        totalCount = new EstimateInt64( m_cachedItems.Count, false );
      }

      if( ( startIndex < 0 ) && ( moveCount <= 0 ) && ( !cacheAtStart ) ) // Before the start of the cache.
      {
        actualMove = 0;
        endPosition = null;
        return true;
      }
      else if( ( startIndex >= m_cachedItems.Count ) && ( moveCount >= 0 ) && ( !cacheAtEnd ) ) // After the end of the cache.
      {
        actualMove = 0;
        endPosition = null;
        return true;
      }

      // BeforeFirst (-1) and AfterLast (Count) are valid targets only at a proven limit; otherwise
      // the move stops on the first or last cached item. With 5 items, a proven end but no proven
      // start, starting at 2 and moving 10 gives position 5, AfterLast.
      var min = ( cacheAtStart ? -1 : 0 );
      var max = ( cacheAtEnd ? m_cachedItems.Count : m_cachedItems.Count - 1 );

      var actualPosition = Convert.ToInt32( Math.Max( min, Math.Min( max, startIndex + moveCount ) ) );
      actualMove = actualPosition - startIndex;

      if( actualPosition == -1 )
      {
        endPosition = SourcePosition.BeforeFirst;
        complete = false;
      }
      else if( actualPosition == m_cachedItems.Count )
      {
        endPosition = SourcePosition.AfterLast;
        complete = false;
      }

      if( complete )
      {
        // A move that landed short of its target stopped on a cache edge; the end position is that
        // item and no data is returned, so the child continues the move.
        if( actualMove == moveCount )
        {
          // We have everything we need to answer the question in the cache.

          if( fetchCount == 0 )
          {
            // We have reached the start or end.
            data = new List<DataPath>();

            endPosition = new ItemPosition( m_cachedItems[actualPosition] );
          }
          else
          {
            var p = actualPosition;

            var unit = DataUtils.GetUnit( fetchCount );
            // The last fetched index is p + fetchCount - unit, clamped to the list: from p = 2,
            // fetching 3 covers 2 to 4, and fetching -3 covers 0 to 2, returned reversed as 2, 1,
            // 0.
            actualPosition = Math.Max( 0, Math.Min( m_cachedItems.Count - 1, p + fetchCount - unit ) );

            // List.GetRange does not accept a negative count and goes in the wrong direction, so we may need to revert in some cases.
            var list = m_cachedItems.GetRange( Math.Min( actualPosition, p ), Math.Abs( actualPosition - p ) + 1 );

            // Compute "complete" for the fetch.
            if( unit > 0 ) // The fetch is going toward the end.
            {
              // A short fetch only completes the request when the cache is not proven to reach
              // that limit, because the child can still supply more; at a proven limit the fetch
              // ran off the data.
              complete = ( list.Count == Math.Abs( fetchCount ) ) || ( !cacheAtEnd );
            }
            else // The fetch is going toward the start.
            {
              complete = ( list.Count == Math.Abs( fetchCount ) ) || ( !cacheAtStart );
              list.Reverse();
            }

            if( !complete )
            {
              // The fetch ran into a proven limit, so it ends on BeforeFirst or AfterLast and the
              // position steps one unit past the last fetched item.
              endPosition = ( ( unit > 0 ) ? SourcePosition.AfterLast : SourcePosition.BeforeFirst );

              // Update the new actual position accordingly to the number of items fetched and the boundary reached
              actualPosition += unit;
            }
            else
            {
              endPosition = new ItemPosition( list[list.Count - 1] );
            }

            data = list;
          }
        }
        else
        {
          // Return a position on the cache limit.
          endPosition = new ItemPosition( m_cachedItems[actualPosition] );
        }
      }

      // The end offset is the first item offset moved by actualPosition, so it is null whenever
      // the first item offset is unknown.
      endPositionOffset = DataUtils.CalculateRelativeOffset( m_firstItemOffset, actualPosition );
      return complete;
    }

    /// <summary>
    /// Going toward the end, removes items from startingIndex to the list end; going toward the
    /// start, removes items 0 through startingIndex. The first item offset is cleared when the list
    /// empties from the start and shifted when only leading items are removed.
    /// </summary>
    internal void FlushCache( int startingIndex, bool towardStart )
    {
      if( startingIndex < 0 )
        throw new ArgumentOutOfRangeException( "startingIndex", "startingIndex must be greater than or equal to zero." );

      lock( SyncRoot )
      {
        if( !towardStart )
        {
          if( m_cachedItems.Count > startingIndex )
          {
            var removeCount = m_cachedItems.Count - startingIndex;
            m_cachedItems.RemoveRange( startingIndex, removeCount );

            if( startingIndex == 0 )
            {
              this.ClearItemCountEstimates();
            }
          }
        }
        else
        {
          var removeCount = Math.Min( m_cachedItems.Count, startingIndex + 1 );
          m_cachedItems.RemoveRange( 0, removeCount );

          if( m_cachedItems.Count == 0 )
          {
            this.ClearItemCountEstimates();
          }
          else
          {
            this.AdjustFirstItemOffset( removeCount );
          }
        }
      }
    }

    internal void FlushCache()
    {
      this.FlushCache( 0, false );
    }

    /// <summary>
    /// The ratio applies to the items over the new size: 100 cached items, a new size of 60 and a
    /// ratio of 0.25 allow 10 of the 40 excess items to come from the start and 30 from the end.
    /// </summary>
    internal void SetCacheSize( int size, double topTrimRatio )
    {
      if( ( topTrimRatio < 0 ) || ( topTrimRatio > 1 ) )
        throw new ArgumentOutOfRangeException( "topTrimRatio", "topTrimRation must be greater than or equal to zero and less than or equal to one." );

      lock( SyncRoot )
      {
        // Based on the new size, so the ratio applies to the items above the limit being trimmed.
        var keepCount = Math.Max( 0, m_cachedItems.Count - size );
        var topLimitTrim = ( int )( keepCount * topTrimRatio );
        this.SetCacheSize( size, topLimitTrim );
      }
    }

    /// <summary>
    /// The position is located as for a forward fetch of one item; a position the cache can't
    /// locate gives 0, so all trimming comes from the end.
    /// </summary>
    internal void SetCacheSize( int size, SourcePosition topLimitTrim )
    {
      lock( SyncRoot )
      {
        int? topLimitIndex = null;

        if( topLimitTrim != null )
        {
          var context = this.GetCurrentContext();

          topLimitIndex = this.FindIndex( context, topLimitTrim, 0, 1 );
        }

        this.SetCacheSize( size, topLimitIndex.GetValueOrDefault() );
      }
    }

    /// <summary>
    /// Trims only when the size shrinks; growing the size keeps the current items.
    /// </summary>
    private void SetCacheSize( int size, int topLimitTrim )
    {
      if( size < 0 )
        throw new ArgumentOutOfRangeException( "size", "size must be greater than or equal to zero." );

      lock( SyncRoot )
      {
        var oldSize = this.CacheSize;

        if( oldSize != size )
        {
          this.CacheSize = size;

          if( oldSize > size )
          {
            this.TrimCache( topLimitTrim );
          }
        }
      }
    }

    #endregion

    /// <summary>
    /// Three-valued answer to whether the cache reaches a limit; Maybe means no exact offset could
    /// decide.
    /// </summary>
    private enum CachePositionState
    {
      Maybe,
      Yes,
      No
    }

    /// <summary>
    /// Carries the part of a request the cache already answered, so EndJumpMoveAndFetch can join it
    /// with the child's result.
    /// </summary>
    private class CacheJumpAsyncResult : JumpMoveAndFetchAsyncResult
    {
      internal CacheJumpAsyncResult( Guid callId, AsyncCallback userCallback, object asyncState, JumpMoveAndFetchParameters parameters )
        : base( callId, userCallback, asyncState, parameters )
      { }

      internal IList<DataPath> CacheData
      {
        get;
        set;
      }

      internal long CacheMove
      {
        get;
        set;
      }

      internal RelativeOffset CacheEndPositionOffset
      {
        get;
        set;
      }

      internal EstimateInt64 CacheTotalCount
      {
        get;
        set;
      }
    }

    /// <summary>
    /// This class should never be used if the cache is empty.
    /// </summary>
    private class ItemComparer : IComparer<DataPath>
    {
      private readonly DataSourceContext m_context;
      private readonly IContextualCompareHelper m_comparer;

      internal ItemComparer( DataSourceContext context, IContextualCompareHelper comparer )
      {
        if( context == null )
          throw new ArgumentNullException( "context" );

        if( comparer == null )
          throw new ArgumentNullException( "comparer" );

        m_context = context;
        m_comparer = comparer;
      }

      public int Compare( DataPath x, DataPath y )
      {
        return m_comparer.Compare( m_context, x, y );
      }
    }

    /// <summary>
    /// Lets List.BinarySearch, which needs an item to search for, look up a sort position: a shared
    /// empty sentinel stands for the position, and comparisons involving it compare against the
    /// sort values instead.
    /// </summary>
    private class SortPositionComparer : IComparer<DataPath>
    {
      private static readonly DataPath FakeTarget = new DataPath( new DataItem[ 0 ] );

      private readonly DataSourceContext m_context;
      private readonly IContextualCompareHelper m_comparer;
      private readonly SortPosition m_position;

      internal SortPositionComparer( DataSourceContext context, IContextualCompareHelper comparer, SortPosition position )
      {
        if( context == null )
          throw new ArgumentNullException( "context" );

        if( comparer == null )
          throw new ArgumentNullException( "comparer" );

        if( position == null )
          throw new ArgumentNullException( "position" );

        m_context = context;
        m_comparer = comparer;
        m_position = position;
      }

      public DataPath Target
      {
        get
        {
          return FakeTarget;
        }
      }

      public int Compare( DataPath x, DataPath y )
      {
        // The sentinel is recognized by reference only, so a real item can never be mistaken for
        // it.
        if( Object.ReferenceEquals( x, this.Target ) )
        {
          return m_comparer.Compare( m_context, m_position, y );
        }

        if( Object.ReferenceEquals( y, this.Target ) )
        {
          return m_comparer.Compare( m_context, x, m_position );
        }

        return m_comparer.Compare( m_context, x, y );
      }
    }
  }
}
