/*
 * Keeps a cached window of grouped DataPath rows consistent when groups are expanded or collapsed
 * and when child items are added, replaced, removed or change their values. ExpansionChanging
 * dispatches expansion actions to PathExpanded, PathCollapsed or a full flush.
 * ChildDataItemChanged, ChildDataChanged and ChildDataRemoved check the current context's group
 * descriptions, collapsed depth and header/footer setting. From that they either defer to the base
 * cache logic or edit the inherited CachedItems list directly, inserting or removing a collapsed
 * group's row, a moved item, or headers and footers. Every path works on that one CachedItems list
 * and on the context returned by GetCurrentContext.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System;

namespace Xceed.Silverlight.Data
{
  internal abstract class GroupCacheEnumeratorBase : Xceed.Silverlight.Data.CacheEnumerator
  {
    private readonly IContextualGroupHelper m_groupHelper;

    /// <summary>
    /// The base constructor runs before the null check, so a null groupHelper throws only after the
    /// base has been initialized.
    /// </summary>
    protected GroupCacheEnumeratorBase( IAsyncEnumerator<DataPath> childEnumerator, IContextualCompareHelper compareHelper, IContextualItemHelper itemHelper, IContextualGroupHelper groupHelper, int cacheSize )
      : base( childEnumerator, compareHelper, itemHelper, cacheSize )
    {
      if( groupHelper != null )
      {
        m_groupHelper = groupHelper;
        return;
      }
      throw new ArgumentNullException( "groupHelper" );
    }

    protected IContextualGroupHelper GroupHelper
    {
      get
      {
        return m_groupHelper;
      }
    }

    /// <summary>
    /// A path that is not in the cache needs no change; when it is cached, the cache is flushed at
    /// its position so the newly visible children are not mixed with stale entries.
    /// </summary>
    protected virtual void PathExpanded( DataPath path )
    {
      IList<DataPath> CachedItems = this.CachedItems;
      int index = CachedItems.IndexOf( path );

      if( index >= 0 )
        this.FlushCache( index, false );
    }

    /// <summary>
    /// Finds the first contiguous run of cached descendants of path. Example: cache [G/a, G/b, G/c,
    /// H/d], collapsing G gives start 0 and end 3. Entry 0 becomes its ancestor at G's depth, so it
    /// is the G row, and the range from index 1 with count 2 is removed, leaving [G, H/d].
    /// </summary>
    protected void PathCollapsed( DataPath path )
    {
      int? startIndex = null;
      int? endIndex = null;

      for( int i = 0; i < this.CachedItems.Count; ++i )
      {
        if( !startIndex.HasValue )
        {
          if( path.IsAncestorOf( this.CachedItems[ i ] ) )
            startIndex = i;
        }
        else
        {
          if( !path.IsAncestorOf( this.CachedItems[ i ] ) )
          {
            endIndex = i;
            break;
          }
        }
      }

      if( startIndex.HasValue )
      {
        this.CachedItems[ startIndex.Value ] = this.CachedItems[ startIndex.Value ].CreateAncestorPath( path.Depth );

        // Nothing to trim when the replaced entry is the last cached item.
        if( startIndex.HasValue && ( ( startIndex + 1 ) < this.CachedItems.Count ) )
        {
          if( endIndex.HasValue )
          {
            // A difference of 1 means the run held only the entry that was replaced.
            if( ( endIndex - startIndex ) > 1 )
              this.CachedItems.RemoveRange( startIndex.Value + 1, endIndex.Value - startIndex.Value - 1 );
          }
          else
            this.FlushCache( startIndex.Value + 1, false );
        }
      }
    }

    /// <summary>
    /// Without grouping, the base handles the change. With grouping, the target must be a leaf
    /// deeper than the group count; with two group descriptions, a leaf has depth 3. The old path
    /// comes from the cache or is rebuilt from old group values. If the old path keeps the same
    /// group prefix, the item did not move groups and the base updates it in place. Otherwise it is
    /// handled as a move: removed from its old index and inserted where its new path belongs.
    /// </summary>
    protected override void ChildDataItemChanged( ItemChangedInfo itemChangedInfo )
    {
      if( itemChangedInfo != null )
      {
        DataSourceContext CurrentContext = this.GetCurrentContext();
        int GroupDescriptionsCount = CurrentContext.GroupContext.GroupDescriptions.Count;

        if( GroupDescriptionsCount == 0 )
        {
          base.ChildDataItemChanged( itemChangedInfo );
        }
        else
        {
          DataPath newItem = ( DataPath )itemChangedInfo.Target;
          if( newItem.Depth > GroupDescriptionsCount )
          {
            DataPath OldPath;

            int ModifiedIndex = this.GetModifiedItemIndex( newItem );
            // GetModifiedItemIndex treats group elements as equal, so the cached entry can be
            // found even after a group value changed.
            DataPath CachedPath = ( ModifiedIndex != -1 ) ? this.CachedItems[ ModifiedIndex ] : null;

            OldPath = this.ReCreateOldPath( CurrentContext, itemChangedInfo, CachedPath );

            // See  if both path are under the same group

            if( ( OldPath.Depth >= GroupDescriptionsCount )
            && ( DataPath.AreSameItems( OldPath.Path, newItem.Path, GroupDescriptionsCount ) == true ) )
            {
              base.ChildDataItemChanged( itemChangedInfo );
            }
            else if( OldPath.Depth > newItem.Depth )
            {
              throw new DataInternalException();
            }
            else
            {
              // Zero means no ancestor of the new path is collapsed, so the item itself becomes
              // visible.
              int CollapsedDepth = CurrentContext.GroupContext.GroupCollections.GetCollapsedDepth( newItem );

              bool? remove = null;
              // When the item is not cached, the old position is only known relative to the cache:
              // int.MinValue before it, int.MaxValue after it, or null.
              int? OldIndex = ( ModifiedIndex != -1 ) ? ModifiedIndex : this.GetIncompletePathIndex( CurrentContext, OldPath );

              // The item is added only if its new path is visible
              bool? NewRaise = ( CollapsedDepth == 0 );
              int? NewIndex = null;

              // An empty cache gives no neighbours to place the new item against, so NewIndex
              // stays null.
              if( NewRaise.Value && ( this.CachedItems.Count > 0 ) )
                NewIndex = this.GetInsertIndex( CurrentContext, newItem );

              this.HandleItemChangeCore( remove, OldIndex, NewRaise, NewIndex, newItem );
            }
          }
          else
          {
            throw new DataInternalException();
          }
        }
      }
      else
      {
        throw new ArgumentNullException( "itemChangedInfo" );
      }
    }

    /// <summary>
    /// For Add and Replace, HandleDataAdded runs first; the &amp;&amp; skips it for other actions.
    /// When it returns false it has changed nothing, so falling through to the base is consistent.
    /// </summary>
    protected override void ChildDataChanged( DataChangedEventArgs args )
    {
      DataPath NewItem = ( DataPath )args.NewItem;
      DataPath OldItem = ( DataPath )args.OldItem;

      DataPath OutItem;

      if( ( args.Action == DataChangedAction.Add ) && ( this.HandleDataAdded( NewItem, out OutItem ) == true ) )
      {
        // OutItem is null when the collapsed group row was already cached, so nothing visible was
        // added.
        if( OutItem != null )
          this.RaiseDataAdd( OutItem );
      }

      else if( ( args.Action == DataChangedAction.Replace ) && ( this.HandleDataAdded( NewItem, out OutItem ) == true ) )
      {
        // The old item is removed from the cache before the event, so listeners see the
        // replacement against the updated cache.
        this.ChildDataRemoved( OldItem, null );

        if( OutItem != null )
          this.RaiseDataReplaced( OldItem, OutItem );
        else
          this.RaiseDataRemoved( OldItem, null, null );
      }
      else
        base.ChildDataChanged( args );
    }

    /// <summary>
    /// With an empty cache the base handles everything. A removed item under a collapsed group
    /// (collapsed depth from 1 to Depth-1) is shown by its group row, so that row's index is the
    /// one affected.
    /// </summary>
    protected override void ChildDataRemoved( DataPath oldItem, SourcePosition removePosition )
    {
      if( oldItem != null )
      {
        if( this.CachedItems.Count == 0 )
        {
          base.ChildDataRemoved( oldItem, removePosition );
        }
        else
        {
          DataSourceContext CurrentContext = this.GetCurrentContext();
          int OldCollapsedDepth = CurrentContext.GroupContext.GroupCollections.GetCollapsedDepth( oldItem );
          if( ( OldCollapsedDepth != 0 )
          && ( OldCollapsedDepth < oldItem.Depth ) )
          {
            DataPath pathToReplace = oldItem.CreateAncestorPath( OldCollapsedDepth );
            int? IndexToReplace = this.GetRemoveIndex( CurrentContext, pathToReplace );
            // A group row inside the cache is flushed from there, and the index is pushed to
            // int.MaxValue so the call below treats it as beyond the cache.
            if( ( IndexToReplace >= 0 ) && ( IndexToReplace < this.CachedItems.Count ) )
            {
              this.FlushCache( IndexToReplace.Value, false );
              IndexToReplace = int.MaxValue;
            }

            this.HandleItemChangeCore( null, IndexToReplace, false, null, null );
          }
          else
            base.ChildDataRemoved( oldItem, removePosition );

          // Header/footer cleanup has two passes. Pass one takes, over all cached rows, the
          // largest depth at which a row first differs from the removed item, skipping rows whose
          // first difference is a header/footer. Pass two removes header/footer rows whose first
          // difference is deeper than that. Example: removed G1/G2/x and cache [G0/a, G1/G2/Hdr].
          // G0/a differs at 0, so the minimum is 0, and the header differs at 2, so it is removed
          // because its group has no cached item left.
          if( CurrentContext.GroupContext.AnyHeaderFooter )
          {
            // Normally updating always a Greater or Equal depth header works, but not when someone is expanded
            int MinDepthCommonPath = -1;

            // Calculate  min depth update
            for( int i = 0; i < this.CachedItems.Count; i++ )
            {
              DataPath processed = this.CachedItems[ i ];

              for( int j = 0; j < processed.Depth && j < oldItem.Depth; j++ )
              {
                if( !object.Equals( processed[ j ], oldItem[ j ] ) )
                {
                  // If a HeaderFooterPath is found minDepth depth is not updated
                  if( processed[ j ] is HeaderFooterDataItem )
                    break;

                  MinDepthCommonPath = Math.Max( j, MinDepthCommonPath );

                  break;
                }
              }
            }

            // Only if something was Physically Removed, remove Cached HeaderFooter
            if( MinDepthCommonPath < oldItem.Depth )
            {
              // And Remove EmptyChild headers
              for( int i = 0; i < this.CachedItems.Count; i++ )
              {
                DataPath processed = this.CachedItems[ i ];

                for( int j = 0; j < processed.Depth && j < oldItem.Depth; j++ )
                {
                  if( !object.Equals( processed[ j ], oldItem[ j ] ) )
                  {
                    if( processed[ j ] is HeaderFooterDataItem )
                    {
                      if( MinDepthCommonPath < j )
                      {
                        this.CachedItems.RemoveAt( i );
                        // Step back because RemoveAt shifted the following rows down one place.
                        i--;
                      }
                    }

                    break;
                  }
                }
              }
            }

            // Don't need to scroll, as its a removal
            this.UpdateCountInformation( this.FirstItemOffset.ToEstimate(), this.TotalItemCount.ToEstimate() );
          }
        }
      }
      else
      {
        throw new System.ArgumentNullException( "oldItem" );
      }
    }

    /// <summary>
    /// Expand and Collapse adjust only the affected part of the cache; ExpandAll and CollapseAll
    /// change every group, so the whole cache is flushed. Any other action is ignored.
    /// </summary>
    internal virtual void ExpansionChanging( ExpansionAction action, DataPath path )
    {
      switch( action )
      {
        case ExpansionAction.Expand:
          this.PathExpanded( path );
          break;
        case ExpansionAction.Collapse:
          this.PathCollapsed( path );
          break;
        case ExpansionAction.ExpandAll:
        case ExpansionAction.CollapseAll:
          this.FlushCache();
          break;
      }
    }

    /// <summary>
    /// Linear scan that returns the first cached row with the same depth and equal last element
    /// whose earlier elements are equal or are both GroupDataItem. Example: cached [Group A, obj]
    /// matches [Group B, obj], because a changed group value must still find the item; -1 when
    /// nothing matches.
    /// </summary>
    internal override int GetModifiedItemIndex( DataPath item )
    {
      if( item != null )
      {
        // All User Object should be in last path position
        if( ( item.LastChild is HeaderFooterDataItem ) || ( item.LastChild is GroupDataItem ) )
          throw new ArgumentException( "item is supposed to be a user object" );

        
        int result = -1;
        for( int i = 0; i < this.CachedItems.Count; i++ )
        {
          DataPath listItem = this.CachedItems[ i ];

          // If it has the same depth and the same object reference
          if( ( listItem.Depth == item.Depth ) && ( object.Equals( listItem.LastChild, item.LastChild ) == true ) )
          {
            // Can't use DataPath.AreSame because of headerFooter paths
            bool same = true;
            // The last element was already compared above, so only the prefix before it is
            // checked.
            for( int j = 0; j < listItem.Depth - 1; j++ )
            {
              if( !object.Equals( listItem[ j ], item[ j ] ) )
              {
                // Only accept as same if groupData was changed
                if( ( listItem[ j ] is GroupDataItem ) && ( item[ j ] is GroupDataItem ) )
                  continue;

                same = false;
                break;
              }
            }

            // Found  the modified item
            if( same )
            {
              result = i;
              break;
            }
          }

        }
        return result;
      }
      throw new ArgumentNullException( "item" );
    }


    /// <summary>
    /// Returns the cached instance equal to newPath only when context matches the current context,
    /// under SyncRoot so the cache is not altered during the lookup; otherwise, or when not cached,
    /// null.
    /// </summary>
    internal DataPath ProvideCachedPath( DataSourceContext context, DataPath newPath )
    {
      if( newPath == null )
        throw new System.ArgumentNullException( "newPath" );

      int modifiedIndex;

      lock( this.SyncRoot )
      {
        if( this.MatchCurrentContext( context ) == true )
        {
          modifiedIndex = this.GetModifiedItemIndex( newPath );
          if( modifiedIndex >= 0 )
            return this.CachedItems[ modifiedIndex ];
        }
      }

      return null;
    }

    /// <summary>
    /// Returns true only when this class handled the add. In the collapsed case, newItemToRaise is
    /// the inserted group row, or newItem when the insert index fell outside the cache, or null
    /// when the group row was already cached. In the header/footer case, the base adds the item and
    /// it is raised as is.
    /// </summary>
    private bool HandleDataAdded( DataPath newItem, out DataPath newItemToRaise )
    {
      if( newItem == null )
        throw new System.ArgumentNullException( "newItem" );

      newItemToRaise = null;

      if( this.CachedItems.Count == 0 )
      {
        // No Change in Cache just the footer/header counts.
        return false;
      }

      bool raiseEvent = false;

      DataSourceContext CurrentContext = this.GetCurrentContext();
      int CollapsedDepth = CurrentContext.GroupContext.GroupCollections.GetCollapsedDepth( newItem );
      bool AnyHeaderFooter = CurrentContext.GroupContext.AnyHeaderFooter;
      DataPath AddedItem = null;


      // Oh Careful, this does not happen when all items are removed: So don't use this method to update header count after, like in ChildDataRemoved
      if( ( CollapsedDepth != 0 ) && ( CollapsedDepth < newItem.Depth ) )
      {
        DataPath pathToReplace = newItem.CreateAncestorPath( CollapsedDepth );

        // If it does not exist, insert the group path
        if( this.CachedItems.IndexOf( pathToReplace ) == -1 )
        {
          // Default raise prevents raising in case insertion index was out of bounds
          bool? NewRaise = null;

          int NewIndex = this.GetInsertIndex( CurrentContext, pathToReplace );
          if( ( NewIndex >= 0 ) && ( NewIndex <= this.CachedItems.Count ) )
          {
            NewRaise = true;
            AddedItem = pathToReplace;
          }

          // A null NewRaise keeps HandleItemChangeCore from raising for an out-of-bounds index.
          this.HandleItemChangeCore( false, null, NewRaise, NewIndex, pathToReplace );

          // If added group is not visible, raise newItem path
          newItemToRaise = ( NewRaise == true ) ? pathToReplace : newItem;
        }

        raiseEvent = true;
      }
      else if( AnyHeaderFooter == true )
      {
        base.ChildDataAdded( newItem );

        AddedItem = newItem;
        newItemToRaise = newItem;

        raiseEvent = true;
      }

      // Headers go before the added row and footers after it; headers are added first, and the
      // later index lookup accounts for the inserted headers.
      if( ( AnyHeaderFooter == true ) && ( AddedItem != null ) )
      {
        this.AddMissingHeadersFootersToCache( false, AddedItem );
        this.AddMissingHeadersFootersToCache( true, AddedItem );

        this.UpdateCountInformation( this.FirstItemOffset.ToEstimate(), this.TotalItemCount.ToEstimate() );
      }

      return raiseEvent;
    }

    /// <summary>
    /// Inserts the headers (or footers) of each group level that starts (or ends) at addedItem and
    /// is not already cached. StartDepth is the first depth where the neighbouring row differs.
    /// Example: added [G1,G2,x] after [G1,G3,y] differs at 1, so only level 1 (G1/G2) gets headers.
    /// At the cache border, a cache reaching the data start or end leaves StartDepth -1 and adds
    /// every level; otherwise StartDepth = Depth adds none.
    /// </summary>
    private void AddMissingHeadersFootersToCache( bool addHeaders, DataPath addedItem )
    {
      int index = this.CachedItems.IndexOf( addedItem );

      if( index == -1 )
        return;

      int StartDepth = -1;
      int BorderIndex = addHeaders ? 0 : this.CachedItems.Count - 1;
      if( index == BorderIndex )
      {
        bool valid = addHeaders ? this.IsCacheAtStart : this.IsCacheAtEnd;


        if( valid == false )
        {
          StartDepth = addedItem.Depth;
        }
      }
      else
      {
        int offset = addHeaders ? -1 : +1;
        DataPath BorderItem = this.CachedItems[ index + offset ];

        // When the shared prefix shows no difference, the default starts just above the
        // neighbour's last element.
        StartDepth = BorderItem.Depth - 1;
        for( int i = 0; i < BorderItem.Depth && i < addedItem.Depth; i++ )
        {
          if( !object.Equals( BorderItem[ i ], addedItem[ i ] ) )
          {
            StartDepth = i;
            break;
          }
        }
      }

      var CurrentContext = this.GetCurrentContext();

      List<DataPath> list = new List<DataPath>();
      bool updateIndex = false;

      // Walks from the deepest group level outward. Headers are prepended, so outer headers end up
      // first; footers are appended, so inner footers come first.
      for( int i = addedItem.Depth - 2; i >= StartDepth; i-- )
      {
        if( i != -1 )
        {
          DataPath item = addedItem.CreateAncestorPath( i + 1 );

          var enumerator = addHeaders
            ? CurrentContext.GroupContext.GetHeadersEnumerator( item )
            : CurrentContext.GroupContext.GetFootersEnumerator( item );

          // Is there a need to be fully synchronized
          if( !enumerator.IsFullySynchronized )
          {
            // An enumerator that is not fully synchronized cannot be fetched synchronously, so
            // collection stops and only the levels already gathered are inserted.
            updateIndex = true;
            break;
          }

          ISyncEnumerator<DataPath> syncEnumerator = new AsyncToSyncEnumerator<DataPath>( enumerator );
          if( addHeaders )
            list.InsertRange( 0, syncEnumerator.FetchAll( false ) );
          else
            list.AddRange( syncEnumerator.FetchAll( false ) );
        }
      }

      // Not Fully Synchrone
      if( updateIndex == true )
      {
        // Headers could not all be gathered, so cached rows on that side of the item are flushed,
        // and index is reset to 0 to put the gathered headers at the front.
        if( addHeaders == true )
        {
          // Flush cache from index 0
          if( index > 0 )
            this.FlushCache( index - 1, true );

          index = 0;
        }
        else
        {
          this.FlushCache( index + 1, false );
        }
      }

      if( addHeaders == true )
      {
        this.CachedItems.InsertRange( index, list );
        index += list.Count;
      }
      else
        this.CachedItems.InsertRange( index + 1, list );
    }

    /// <summary>
    /// Orders an uncached path against the first cached row only, comparing group properties in
    /// order. The first difference gives int.MinValue (before the cache) or int.MaxValue (after
    /// it). Equal groups, an unreadable member value or an empty cache give null.
    /// </summary>
    private int? GetIncompletePathIndex( DataSourceContext context, DataPath item )
    {
      if( item != null )
      {
        IList<GroupDescription> GroupDescriptions = context.GroupContext.GroupDescriptions;

        // Compares against the first cached item only; with an empty cache the side is unknown.
        if( this.CachedItems.Count == 0 )
          return null;

        DataPath compareTo = this.CachedItems[ 0 ];

        int? method = null;

        for( int i = 0; i < GroupDescriptions.Count; i++ )
        {
          string propertyName = GroupDescriptions[ i ].GetPropertyName();
          object item1Group;
          object item2Group;

          if( !this.ItemHelper.TryGetMemberValue( context, propertyName, item, out item1Group )
            || !this.ItemHelper.TryGetMemberValue( context, propertyName, compareTo, out item2Group ) )
          {
            break;
          }
          method = this.CompareHelper.Compare( context, propertyName, item, compareTo );
          if( ( int )method < 0 )
          {
            method = int.MinValue;
            break;
          }
          else if( ( int )method > 0 )
          {
            method = int.MaxValue;
            break;
          }

          // Equal on this level: reset so that a fully equal path ends as null, not 0.
          method = null;
        }

        return method;
      }
      throw new ArgumentNullException( "item" );
    }

    /// <summary>
    /// A cached path is returned as is; when no group value changed, the old path equals the new
    /// one. Otherwise group levels are rebuilt with old values for changed groups and current
    /// values for the rest. Example: groups Country and City, with City changed from Paris to Lyon:
    /// [France, Lyon, obj] gives [France, Paris, obj]. If an old value is unavailable, the path
    /// stops there, as [France], and the caller treats it as a move.
    /// </summary>
    private DataPath ReCreateOldPath( DataSourceContext context, ItemChangedInfo itemChangedInfo, DataPath cachedPath )
    {
      if( cachedPath != null )
        return cachedPath;

      DataPath NewPath = ( DataPath )itemChangedInfo.Target;
      var Groups = context.GroupContext.GroupDescriptions.ToArray();

      if( ( Groups.Any() == false ) || ( Groups.All( group => !itemChangedInfo.GetIsValueChanged( group ) ) ) )
      {
        // No Group Changed
        return NewPath;
      }

      DataItem[] OldRawPath = new DataItem[ NewPath.Depth ];
      int RawIndex = 0;

      // Create Old Path
      for( int i = 0; i < Groups.Length; i++ )
      {
        GroupDescription group = Groups[ i ];
        object oldGroup;

        if( itemChangedInfo.GetIsValueChanged( group ) == true )
        {
          if( itemChangedInfo.TryGetOldValue( group, out oldGroup ) == false )
            break;
        }
        else
          oldGroup = NewPath[ i ].Data;

        // Each level is wrapped in a new GroupDataItem, so levels are compared by their values.
        OldRawPath[ i ] = new GroupDataItem( oldGroup );
        RawIndex = i + 1;
      }

      // The non-group item.
      if( ( RawIndex == Groups.Length )
      && ( RawIndex == ( NewPath.Depth - 1 ) ) )
      {
        OldRawPath[ RawIndex ] = NewPath[ RawIndex ];
        RawIndex++;
      }

      return new DataPath( OldRawPath, RawIndex );
    }
  }
}
