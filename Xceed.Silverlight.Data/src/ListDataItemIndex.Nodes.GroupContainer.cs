/*
 * Interior node of the item index that holds child groups sorted by group value; each group owns a
 * child node covering a contiguous slice of this node's range, adjacent to its siblings. Group
 * values arrive as a linked-list path with one value per level. Each method binary-searches the
 * head value among the children using this level's comparer, then passes the path's Next to the
 * matching child. Adding or removing an item changes this node's length and shifts the start of
 * every later sibling by one, which keeps the slices contiguous. The count methods walk the same
 * path and add into a parallel linked list of counts, one node per level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  [DebuggerDisplay( "ChildrenCount = {ChildrenCount}, Length = {Length}" )]
  internal class ListDataItemIndexGroupContainer : ListDataItemIndexNode
  {
    /// <summary>
    /// Compares groups by their Value only, so a probe group with a null container can be searched
    /// for among the real children.
    /// </summary>
    private class GroupComparer : IComparer<ListDataItemIndexGroup>
    {
      private IComparer m_comparer;

      internal GroupComparer( IComparer comparer )
      {
        if( comparer == null )
        {
          throw new ArgumentNullException( "comparer" );
        }

        m_comparer = comparer;
      }

      public int Compare( ListDataItemIndexGroup x, ListDataItemIndexGroup y )
      {
        object xResult = x.Value;
        object yResult = y.Value;

        return m_comparer.Compare( xResult, yResult );
      }
    }

    /// <summary>
    /// Read-only wrapper over m_childrenGroups: callers see insertions and removals but cannot
    /// change the list.
    /// </summary>
    private ReadOnlyCollection<ListDataItemIndexGroup> m_readOnlyChildrenGroups;
    private List<ListDataItemIndexGroup> m_childrenGroups;
    /// <summary>
    /// Builds the child node for a new group from the remaining value path and the item position
    /// where the child starts.
    /// </summary>
    private Func<LinkedListNode<object>, int, ListDataItemIndexNode> m_containerCreator;

    #region internal IList<ListDataItemIndexGroup> ChildrenGroups {get; private set} EventuallyInlineProperty MEMBER

    internal IList<ListDataItemIndexGroup> ChildrenGroups
    {
      get
      {
        return m_readOnlyChildrenGroups;
      }
    } 
    #endregion

    private int ChildrenCount
    {
      get
      {
        return m_childrenGroups.Count;
      }
    }

    internal ListDataItemIndexGroupContainer( ListDataItemIndexConfiguration configuration, IEqualityComparer<StatFunction> statFunctionComparer, int level, int startIndex, int length, IEnumerable<ListDataItemIndexGroup> childrenGroups, Func<LinkedListNode<object>, int, ListDataItemIndexNode> containerCreator )
      : base( configuration, statFunctionComparer, level, startIndex, length )
    {
      if( childrenGroups == null )
      {
        throw new ArgumentNullException( "childrenGroups" );
      }

      if( !childrenGroups.Any() )
      {
        throw new ArgumentException( "At least one child group is required.", "childrenGroups" );
      }

      if( containerCreator == null )
      {
        throw new ArgumentNullException( "containerCreator" );
      }

      if( statFunctionComparer == null )
      {
        throw new ArgumentNullException( "statFunctionComparer" );
      }

      // The sequence is copied, so later changes to the caller's collection don't affect this
      // node. FindGroupIndex binary-searches this list, so it must be in comparer order.
      m_childrenGroups = childrenGroups.ToList();
      m_readOnlyChildrenGroups = new ReadOnlyCollection<ListDataItemIndexGroup>( m_childrenGroups );
      m_containerCreator = containerCreator;
    }

    internal override void SlideLeft()
    {
      base.SlideLeft();
      // Every descendant shifts as well, because each child's IndexStart is an absolute position
      // rather than an offset from its parent.
      foreach( var group in m_childrenGroups )
      {
        group.Container.SlideLeft();
      }
    }

    internal override void SlideRight()
    {
      base.SlideRight();
      foreach( var group in m_childrenGroups )
      {
        group.Container.SlideRight();
      }
    }

    internal override void Add( LinkedListNode<object> groupValue )
    {
      if( groupValue == null )
      {
        throw new ArgumentNullException( "memberInfo" );
      }

      int groupIndex;
      // On a miss, groupIndex is the insertion point returned by the search, which is the position
      // of the first greater group.
      if( this.FindGroupIndex( groupValue.Value, false, false, out groupIndex ) )
      {
        // add in the right container
        m_childrenGroups[ groupIndex ].Container.Add( groupValue.Next );
      }
      else
      {
        // add next to the item that has a smaller value
        int indexStart;
        // Example: children start at 0 (length 3) and at 3 (length 2). A new group inserted
        // between them takes start 3, the old second child's start; one inserted past the end
        // takes 3 + 2 = 5.
        if( groupIndex < m_childrenGroups.Count )
        {
          indexStart = m_childrenGroups[ groupIndex ].Container.IndexStart;
        }
        else
        {
          ListDataItemIndexNode container = m_childrenGroups.Last().Container;
          indexStart = container.IndexStart + container.Length;
        }

        ListDataItemIndexNode newContainer = m_containerCreator( groupValue.Next, indexStart );
        ListDataItemIndexGroup newGroup = new ListDataItemIndexGroup( groupValue.Value, newContainer );

        // Inserting at groupIndex keeps the children sorted and pushes the old occupant of that
        // slot one place later.
        m_childrenGroups.Insert( groupIndex, newGroup );
      }

      this.Grow();

      // slide down the groups that come after
      for( int index = groupIndex + 1; index < m_childrenGroups.Count; index++ )
      {
        // Only later siblings move. The target child, whether it already existed or was just
        // inserted, keeps its start, and every group after it shifts one position right.
        m_childrenGroups[ index ].Container.SlideRight();
      }
    }

    internal override bool Remove( int index )
    {
      // find the container with the index
      int groupIndex = 0;
      ListDataItemIndexNode container;
      // Linear scan for the child whose range [IndexStart, IndexStart + Length) contains index.
      // The index is expected to fall inside one child's range.
      for( ; groupIndex < m_childrenGroups.Count; groupIndex++ )
      {
        container = m_childrenGroups[ groupIndex ].Container;
        var candidateIndex = ( index - container.IndexStart );

        if( ( candidateIndex >= 0 ) && ( candidateIndex < container.Length ) )
        {
          break;
        }
      }

      // remove from the container
      int slideGroupIndex;
      // A true result means the child held only this item, so its group is dropped instead of
      // being shrunk to zero.
      if( m_childrenGroups[ groupIndex ].Container.Remove( index ) )
      {
        // remove the container from the groups as there are no more children
        m_childrenGroups.RemoveAt( groupIndex );
        // With no children left, this container is empty too. It reports true to its own parent
        // and skips Shrink, which would reject a length of zero.
        if( m_childrenGroups.Count <= 0 )
        {
          return true;
        }

        // slide down the groups that come after
        slideGroupIndex = groupIndex;
      }
      else
      {
        // slide down the next group
        slideGroupIndex = groupIndex + 1;
      }

      // slide down
      this.Shrink();

      // If the child was removed, the group now at groupIndex is the old next sibling and also
      // needs sliding. Otherwise the shrunken child keeps its start, and sliding begins after it.
      for( int idx = slideGroupIndex; idx < m_childrenGroups.Count; idx++ )
      {
        m_childrenGroups[ idx ].Container.SlideLeft();
      }

      return false;
    }

    internal override int GetDataItemIndex( LinkedListNode<object> groupValue, bool reverseOrder, bool skipStartingItem )
    {
      // A path that ends here addresses this whole node: forward gives its first index and reverse
      // its last. With skipStartingItem the result is the position just past that edge in the walk
      // direction; e.g. start 10 and length 4 give 14 forward or 9 in reverse.
      if( groupValue == null )
      {
        // get the real value
        if( skipStartingItem )
        {
          return ( !reverseOrder ? this.IndexStart + this.Length : this.IndexStart - 1 );
        }
        else
        {
          return ( !reverseOrder ? this.IndexStart : this.IndexStart + this.Length - 1 );
        }
      }

      int groupIndex;
      if( this.FindGroupIndex( groupValue.Value, reverseOrder, skipStartingItem, out groupIndex ) )
      {
        return m_childrenGroups[ groupIndex ].Container.GetDataItemIndex( groupValue.Next, reverseOrder, skipStartingItem );
      }
      else if( groupIndex < m_childrenGroups.Count )
      {
        // A missing value falls before the group at the insertion point. Forward yields that
        // group's first index; reverse yields the index just before it.
        int retVal = m_childrenGroups[ groupIndex ].Container.IndexStart;
        if( reverseOrder )
        {
          --retVal;
        }

        return retVal;
      }
      else
      {
        // The value sorts after all children, so forward yields one past this node's end and
        // reverse yields its last index.
        int retVal = this.IndexStart + this.Length;
        if( reverseOrder )
        {
          --retVal;
        }

        return retVal;
      }
    }

    /// <summary>
    /// groupCount holds this level's tally and its Next holds the level below. The return value
    /// says whether anything was counted, so a parent counts only children that produced groups.
    /// </summary>
    internal override bool GetGroupCount( LinkedListNode<int> groupCount )
    {
      if( groupCount == null )
      {
        return false;
      }

      var groupCountNext = groupCount.Next;
      // With no deeper level to count, every child group counts at this level.
      var retVal = ( groupCountNext == null );
      if( !retVal )
      {
        foreach( var group in m_childrenGroups )
        {
          if( group.Container.GetGroupCount( groupCountNext ) )
          {
            groupCount.Value++;
            retVal = true;
          }
        }
      }
      else
      {
        groupCount.Value += m_childrenGroups.Count;
      }

      return retVal;
    }

    internal override bool GetGroupCount( LinkedListNode<int> groupCount, LinkedListNode<object> groupValue )
    {
      if( groupCount == null )
      {
        return false;
      }

      var groupCountNext = groupCount.Next;
      // Here the path selects a single branch. If the child reports true, or there is no deeper
      // level, one group is added at this level.
      var retVal = ( groupCountNext == null );
      if( !retVal )
      {
        if( groupValue == null )
        {
          return this.GetGroupCount( groupCount );
        }

        int groupIndex;
        if( this.FindGroupIndex( groupValue.Value, false, false, out groupIndex ) )
        {
          // A value that isn't found leaves retVal false, so nothing is counted.
          retVal = m_childrenGroups[ groupIndex ].Container.GetGroupCount( groupCountNext, groupValue.Next );
        }
      }

      if( retVal )
      {
        groupCount.Value++;
      }

      return retVal;
    }

    internal override bool GetGroupCount( LinkedListNode<int> groupCount, LinkedListNode<object> groupValue, bool reverseOrder, bool skipStartingItem )
    {
      if( groupCount == null )
      {
        return false;
      }

      if( groupValue == null )
      {
        return this.GetGroupCount( groupCount );
      }

      int groupIndex;
      // Counts groups from the given value onward in the walk direction. On a miss in reverse, the
      // insertion point minus one is the last group before the value.
      bool found = this.FindGroupIndex( groupValue.Value, reverseOrder, skipStartingItem, out groupIndex );
      if( !found && reverseOrder )
      {
        groupIndex--;
      }

      var groupCountNext = groupCount.Next;
      bool retVal = false;

      if( groupCountNext == null )
      {
        if( !reverseOrder )
        {
          // Example: with 5 children and the value found at 2, forward adds 5 - 2 = 3 groups and
          // reverse adds 2 + 1 = 3.
          groupCount.Value += m_childrenGroups.Count - groupIndex;
        }
        else
        {
          groupCount.Value += groupIndex + 1;
        }

        retVal = true;
      }
      else
      {
        int shift = reverseOrder ? -1 : 1;
        // Only the first child visited follows the rest of the path. Later siblings lie wholly
        // past the value and are counted in full, which is why the path is set to null after the
        // first pass.
        LinkedListNode<object> groupValueOrNothing = found ? groupValue.Next : null;

        for( int i = groupIndex; i >= 0 && i < m_childrenGroups.Count; i += shift )
        {
          if( m_childrenGroups[ i ].Container.GetGroupCount( groupCountNext, groupValueOrNothing, reverseOrder, skipStartingItem ) )
          {
            groupCount.Value++;
            retVal = true;
          }

          groupValueOrNothing = null;
        }
      }

      return retVal;
    }

    internal override bool GetGroupCount( LinkedListNode<int> groupCount, LinkedListNode<object> filterGroupValue, LinkedListNode<object> groupValue, bool reverseOrder, bool skipStartingItem )
    {
      if( groupCount == null )
      {
        return false;
      }

      if( filterGroupValue == null )
      {
        return this.GetGroupCount( groupCount, groupValue, reverseOrder, skipStartingItem );
      }

      int filterGroupIndex;
      // The filter limits counting to one child group, and a missing filter value counts nothing.
      bool found = this.FindGroupIndex( filterGroupValue.Value, reverseOrder, skipStartingItem, out filterGroupIndex );

      if( !found )
      {
        return false;
      }

      // prepare the data coming down
      LinkedListNode<object> groupValueOrNothing = ( groupValue == null ? null : groupValue.Next );
      if( groupValue != null )
      {
        // special case, check if the filter overflows
        int groupIndex;
        bool groupFound = this.FindGroupIndex( groupValue.Value, reverseOrder, false, out groupIndex );
        if( !groupFound && reverseOrder )
        {
          groupIndex--;
        }

        // If the starting value lies beyond the filter group in the walk direction, no item of the
        // filter group remains to count.
        if( ( !reverseOrder && ( groupIndex > filterGroupIndex ) ) || ( reverseOrder && ( groupIndex < filterGroupIndex ) ) )
        {
          return false;
        }

        // results != groupValue, forget about the rest
        if( !groupFound || ( filterGroupIndex != groupIndex ) )
        {
          // Starting in an earlier group means the whole filter group is counted, so neither the
          // rest of the path nor the skip applies inside it.
          groupValueOrNothing = null;
          skipStartingItem = false;
        }
      }

      bool retVal = false;
      if( filterGroupIndex >= 0 && filterGroupIndex < m_childrenGroups.Count )
      {
        var childContainer = m_childrenGroups[ filterGroupIndex ].Container;
        if( childContainer.GetGroupCount( groupCount.Next, groupValueOrNothing, reverseOrder, skipStartingItem ) )
        {
          groupCount.Value++;
          retVal = true;
        }
      }

      return retVal;
    }

    internal override void ClearStatResults()
    {
      foreach( var group in this.ChildrenGroups )
      {
        group.Container.ClearStatResults();
      }

      // Children are cleared first, then this node's own cache.
      base.ClearStatResults();
    }

    internal override StatResult GetStatValue( StatFunction statFunction, LinkedListNode<object> groupValue )
    {
      if( groupValue == null )
      {
        return base.GetStatValue( statFunction, groupValue );
      }

      int groupIndex;
      // An unknown group value yields no stat.
      if( !this.FindGroupIndex( groupValue.Value, false, false, out groupIndex ) )
      {
        return null;
      }

      var nextDataItemIndex = this.ChildrenGroups[ groupIndex ].Container;

      return nextDataItemIndex.GetStatValue( statFunction, groupValue.Next );
    }

    internal override void SetStatValue( StatFunction statFunction, LinkedListNode<object> groupValue, StatResult statResult )
    {
      if( groupValue == null )
      {
        base.SetStatValue( statFunction, groupValue, statResult );
        return;
      }

      int groupIndex;
      // Unlike GetStatValue, the search result isn't checked; the value goes to the child at the
      // returned index.
      this.FindGroupIndex( groupValue.Value, false, false, out groupIndex );

      var nextDataItemIndex = this.ChildrenGroups[ groupIndex ].Container;
      nextDataItemIndex.SetStatValue( statFunction, groupValue.Next, statResult );
    }

    private bool FindGroupIndex( object groupValue, bool reverseOrder, bool skipStartingItem, out int index )
    {
      // The probe group has no container, since GroupComparer only reads Value.
      var target = new ListDataItemIndexGroup( groupValue, null );
      IComparer<ListDataItemIndexGroup> comparer = new GroupComparer( this.ItemComparer );

      // BinarySearch returns the match index, or the bitwise complement of the insertion point;
      // e.g. -3 (~2) for a value that belongs before child 2.
      index = m_childrenGroups.BinarySearch( target, comparer );
      if( index >= 0 )
      {
        return true;
      }
      else
      {
        index = ~index;
        return false;
      }
    }
  }
}
