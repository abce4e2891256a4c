/*
 * Keeps a filtered, sorted copy of a data item list and a tree of nodes built over it, with one
 * grouping level per sort property. Callers can read items in either direction from a position
 * found by group values, count items per group level, and store or read statistic results per
 * group. The constructor filters, sorts and builds the tree once. Add and Remove keep the list in
 * the configuration's item comparer order and then update, rebuild or drop the tree. Every change
 * bumps a version counter, so item sequences handed out earlier throw once they are enumerated
 * after a change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  internal class ListDataItemIndex
  {
    ListDataItemIndexConfiguration m_configuration;
    /// <summary>
    /// Null when the list was empty at construction, or after m_root.Remove returned true.
    /// </summary>
    ListDataItemIndexNode m_root;
    /// <summary>
    /// Filtered items in sort order. Tree nodes are built with start indexes and lengths into this
    /// list, so it must stay in the order the tree was built from.
    /// </summary>
    List<RawDataItem> m_dataSource;
    /// <summary>
    /// Incremented by Add and Remove. It is captured when an item sequence is created and checked
    /// on each step of that sequence's enumeration.
    /// </summary>
    int m_version;

    internal ListDataItemIndex( ListDataItemCollection dataSource, ListDataItemIndexConfiguration configuration )
    {
      if( dataSource == null )
        throw new ArgumentNullException( "dataSource" );

      if( configuration == null )
        throw new ArgumentNullException( "configuration" );

      m_configuration = configuration;

      var dataItems = (IEnumerable<RawDataItem>)dataSource;
      Func<RawDataItem, bool> predicate = configuration.CreatePredicate();
      dataItems = Filter<RawDataItem>( dataItems, predicate );
      // Keys are the raw member values compared by OrderBy's default comparer. The sort is stable,
      // so items with equal keys keep their source order.
      dataItems = Sort( dataItems, configuration.SortOrder );
      // ToList materializes the lazy filter and sort once, so the predicate and key selectors run
      // here and not on each later read.
      m_dataSource = dataItems.ToList();

      IEqualityComparer<StatFunction> statFunctionComparer = new StatFunctionEqualityComparer();
      m_root = CreateIndex( m_dataSource, configuration, statFunctionComparer );
    }

    /// <summary>
    /// Makes stat functions equal when AreEquivalents says so, and hashes them by their equivalence
    /// key, with a null function hashing to 0. An instance is passed to every node the tree
    /// creates.
    /// </summary>
    class StatFunctionEqualityComparer : IEqualityComparer<StatFunction>
    {
      #region IEqualityComparer<StatFunction> Members

      public int GetHashCode( StatFunction obj )
      {
        if( obj == null )
          return 0;

        return obj.GetEquivalenceKey();
      }

      public bool Equals( StatFunction x, StatFunction y )
      {
        return StatFunction.AreEquivalents( x, y );
      }

      #endregion
    }

    internal ListDataItemIndexConfiguration Configuration
    {
      get
      {
        return m_configuration;
      }
    }

    internal int ItemsCount
    {
      get
      {
        return m_dataSource.Count;
      }
    }

    internal void Add( RawDataItem dataItem )
    {
      if( dataItem == null )
        return;

      Func<RawDataItem, bool> predicate = m_configuration.CreatePredicate();
      // Items rejected by the configuration's filter are not indexed; a null predicate accepts
      // everything.
      if( ( predicate != null ) && !predicate( dataItem ) )
        return;

      // BinarySearch returns the index of an equal item, or the bitwise complement of the
      // insertion point. For example, -3 means not found and ~(-3) = 2 is where the item goes,
      // which keeps the list in item comparer order.
      int index = m_dataSource.BinarySearch( dataItem, m_configuration.ItemComparer );
      if( index < 0 )
      {
        index = ~index;
      }

      m_dataSource.Insert( index, dataItem );

      // With a tree present, the item's value for every sort property is passed down as a linked
      // chain. With no tree, the whole index is rebuilt from the current list.
      if( m_root != null )
      {
        var groupValues = from sort in m_configuration.SortOrder
                              select dataItem.GetDataMemberValue( sort.PropertyName );
        var linkedGroupValues = new LinkedList<object>( groupValues );
        m_root.Add( linkedGroupValues.First );
      }
      else
      {
        IEqualityComparer<StatFunction> statFunctionComparer = new StatFunctionEqualityComparer();
        m_root = CreateIndex( m_dataSource, m_configuration, statFunctionComparer );
      }

      // Invalidates item sequences already handed out; see the version check in the iterator
      // below.
      m_version++;
    }

    internal void Remove( RawDataItem dataItem )
    {
      if( dataItem == null )
        return;

      int index = m_dataSource.BinarySearch( dataItem, m_configuration.ItemComparer );
      // When several items are equal under the comparer, BinarySearch may land on a different but
      // equal instance. A miss or a mismatched instance therefore falls back to a linear IndexOf
      // search, and an item not in the list is ignored.
      if( ( index < 0 ) || !object.ReferenceEquals( m_dataSource[ index ], dataItem ) )
      {
        index = m_dataSource.IndexOf( dataItem );
        if( index < 0 )
          return;
      }

      m_dataSource.RemoveAt( index );
      // The tree is given the removed position. When it returns true the whole tree is dropped,
      // and the next Add rebuilds it.
      if( m_root.Remove( index ) )
      {
        m_root = null;
      }

      m_version++;
    }

    /// <summary>
    /// Example: with 5 items and reverseOrder set, the sequence starts at index 4 with length -5
    /// and yields indexes 4, 3, 2, 1, 0. Both counts are the full item count.
    /// </summary>
    internal ListDataItemEnumerable GetDataItems( bool reverseOrder )
    {
      int dataItemIndex = 0;
      int dataItemLength = m_dataSource.Count;
      int totalItemsCount = dataItemLength;
      if( reverseOrder )
      {
        dataItemIndex = dataItemLength - 1;
        dataItemLength = -( dataItemLength );
      }

      IEnumerable<RawDataItem> dataItems = GetDataItems( dataItemIndex, dataItemLength );
      return new ListDataItemEnumerable( dataItems, totalItemsCount, totalItemsCount );
    }

    internal ListDataItemEnumerable GetDataItems( IEnumerable<object> startingValues, bool reverseOrder )
    {
      return GetDataItems( startingValues, reverseOrder, false );
    }

    internal ListDataItemEnumerable GetDataItems( IEnumerable<object> startingValues, bool reverseOrder, bool skipStartingItem )
    {
      // Without a tree the result is empty, with a TotalCount of 0.
      if( m_root == null )
        return ListDataItemEnumerable.Empty();

      // No starting values means reading from the first or last item, exactly as the overload
      // above does.
      if( !startingValues.Any() )
        return this.GetDataItems( reverseOrder );

      LinkedList<object> linkedStartingValues = new LinkedList<object>( startingValues );
      int indexStart = m_root.GetDataItemIndex( linkedStartingValues.First, reverseOrder, skipStartingItem );

      int totalItemsCount = m_dataSource.Count;

      // A position outside the list yields an empty result that still reports the full TotalCount.
      if( ( indexStart < 0 ) || ( indexStart >= totalItemsCount ) )
        return ListDataItemEnumerable.Empty( totalItemsCount );

      // The length runs to the end of the list in the chosen direction. With 10 items and
      // indexStart 3, forward gives 7 (indexes 3 to 9) and reverse gives -4 (indexes 3, 2, 1, 0).
      // InlineCount is its absolute value.
      int length = reverseOrder ? -( indexStart + 1 ) : totalItemsCount - indexStart;

      IEnumerable<RawDataItem> dataItems = GetDataItems( indexStart, length );
      return new ListDataItemEnumerable( dataItems, Math.Abs( length ), totalItemsCount );
    }

    /// <summary>
    /// Returns one counter per requested level, each starting at zero, and hands the root the first
    /// counter node. With no tree every counter stays 0, and a levelCount of 0 gives an empty list
    /// with a null First.
    /// </summary>
    internal IEnumerable<int> GetGroupCount( int levelCount )
    {
      if( levelCount < 0 )
        throw new ArgumentOutOfRangeException( "levelCount", "levelCount must be greater than or equal to zero." );

      var itemsCount = from i in Enumerable.Repeat( 0, levelCount )
                       select i;
      var itemsCountWithExtra = new LinkedList<int>( itemsCount );
      if( m_root != null )
      {
        m_root.GetGroupCount( itemsCountWithExtra.First );
      }
      return itemsCountWithExtra;
    }

    /// <summary>
    /// Same as the overload above, but the root also receives the starting values as a linked
    /// chain.
    /// </summary>
    internal IEnumerable<int> GetGroupCount( int levelCount, IEnumerable<object> startingValues )
    {
      if( levelCount < 0 )
        throw new ArgumentOutOfRangeException( "levelCount", "levelCount must be greater than or equal to zero." );

      var itemsCount = from i in Enumerable.Repeat( 0, levelCount )
                       select i;
      var itemsCountWithExtra = new LinkedList<int>( itemsCount );
      if( m_root != null )
      {
        LinkedList<object> linkedStartingValues = new LinkedList<object>( startingValues );
        m_root.GetGroupCount( itemsCountWithExtra.First, linkedStartingValues.First );
      }
      return itemsCountWithExtra;
    }

    internal IEnumerable<int> GetGroupCount( int levelCount, IEnumerable<object> startingValues, bool reverseOrder )
    {
      return GetGroupCount( levelCount, startingValues, reverseOrder, false );
    }

    internal IEnumerable<int> GetGroupCount( int levelCount, IEnumerable<object> startingValues, bool reverseOrder, bool skipStartingItem )
    {
      if( levelCount < 0 )
        throw new ArgumentOutOfRangeException( "levelCount", "levelCount must be greater than or equal to zero." );

      var itemsCount = from i in Enumerable.Repeat( 0, levelCount )
                       select i;
      var itemsCountWithExtra = new LinkedList<int>( itemsCount );
      if( m_root != null )
      {
        LinkedList<object> linkedStartingValues = new LinkedList<object>( startingValues );
        m_root.GetGroupCount( itemsCountWithExtra.First, linkedStartingValues.First, reverseOrder, skipStartingItem );
      }
      return itemsCountWithExtra;
    }

    /// <summary>
    /// Passes group values ahead of the starting values, both as linked chains.
    /// </summary>
    internal IEnumerable<int> GetGroupCount( int levelCount, IEnumerable<object> groupValues, IEnumerable<object> startingValues, bool reverseOrder, bool skipStartingItem )
    {
      if( levelCount < 0 )
        throw new ArgumentOutOfRangeException( "levelCount", "levelCount must be greater than or equal to zero." );

      var itemsCount = from i in Enumerable.Repeat( 0, levelCount )
                       select i;
      var itemsCountWithExtra = new LinkedList<int>( itemsCount );
      if( m_root != null )
      {
        LinkedList<object> linkedGroupValues = new LinkedList<object>( groupValues );
        LinkedList<object> linkedStartingValues = new LinkedList<object>( startingValues );
        m_root.GetGroupCount( itemsCountWithExtra.First, linkedGroupValues.First, linkedStartingValues.First, reverseOrder, skipStartingItem );
      }
      return itemsCountWithExtra;
    }

    internal void ClearStatResults()
    {
      if( m_root != null )
      {
        m_root.ClearStatResults();
      }
    }

    /// <summary>
    /// Null or empty groupValues are passed to the root as a null node rather than an empty chain.
    /// With no tree or no function, null is returned without a lookup.
    /// </summary>
    internal StatResult GetStatValue( StatFunction statFunction, IEnumerable<object> groupValues )
    {
      if( m_root == null )
        return null;
      if( statFunction == null )
        return null;

      LinkedListNode<object> linkedGroupValues = null;
      if( ( groupValues != null ) && groupValues.Any() )
      {
        linkedGroupValues = new LinkedList<object>( groupValues ).First;
      }
      return m_root.GetStatValue( statFunction, linkedGroupValues );
    }

    /// <summary>
    /// Mirrors GetStatValue: nothing happens with no tree or no function, and empty group values
    /// become a null node.
    /// </summary>
    internal void SetStatValue( StatFunction statFunction, IEnumerable<object> groupValues, StatResult statResult )
    {
      if( m_root == null )
        return;
      if( statFunction == null )
        return;

      LinkedListNode<object> linkedGroupValues = null;
      if( ( groupValues != null ) && groupValues.Any() )
      {
        linkedGroupValues = new LinkedList<object>( groupValues ).First;
      }
      m_root.SetStatValue( statFunction, linkedGroupValues, statResult );
    }

    /// <summary>
    /// This method is not an iterator, so m_version is read right away. The returned sequence is
    /// tied to the data as it is now, even if it is enumerated later.
    /// </summary>
    IEnumerable<RawDataItem> GetDataItems( int startIndex, int length )
    {
      return GetDataItems( startIndex, length, m_version );
    }

    /// <summary>
    /// The version is checked before every item, including the first, so enumerating after Add or
    /// Remove throws instead of reading shifted positions. A negative length walks backwards, and
    /// iteration also stops at either end of the list.
    /// </summary>
    IEnumerable<RawDataItem> GetDataItems( int startIndex, int length, int version )
    {
      if( length == 0 )
        yield break;

      int index = startIndex;
      int step = Math.Sign( length );
      int count = Math.Abs( length );

      while( true )
      {
        if( version != m_version )
          throw new InvalidOperationException( "An attempt was made to retrieve the data items from a data source that has changed." );
        if( count <= 0 )
          yield break;
        if( index < 0 )
          yield break;
        if( index >= m_dataSource.Count )
          yield break;

        yield return m_dataSource[ index ];
        index += step;
        count--;
      }
    }

    /// <summary>
    /// Builds the function that creates a one-item branch from a chain of group values. The level
    /// is the sort property count minus the chain length. With 3 sort properties and a 3-value
    /// chain, level 0 is a container grouping the first value, the rest of the chain gives a level
    /// 1 container, and then a level 2 leaf of length 1. The function calls itself through the
    /// captured variable, which is why it is declared as null first.
    /// </summary>
    static Func<LinkedListNode<object>, int, ListDataItemIndexNode> GetBranchCreator( List<RawDataItem> dataSource, ListDataItemIndexConfiguration configuration, IEqualityComparer<StatFunction> statFunctionComparer )
    {
      int levelCount = configuration.SortOrder.Count;
      Func<LinkedListNode<object>, int, ListDataItemIndexNode> branchCreator = null;
      branchCreator = new Func<LinkedListNode<object>, int, ListDataItemIndexNode>(
        ( groupValues, indexStart ) =>
        {
          int level = levelCount;
          for( var linkedValue = groupValues; linkedValue != null; linkedValue = linkedValue.Next )
          {
            level--;
          }

          if( level >= configuration.SortOrder.Count - 1 )
          {
            return new ListDataItemIndexLeaf( configuration, statFunctionComparer, level, indexStart, 1, dataSource.BinarySearch );
          }

          ListDataItemIndexNode container = branchCreator( groupValues.Next, indexStart );
          ListDataItemIndexGroup group = new ListDataItemIndexGroup( groupValues.Value, container );
          return new ListDataItemIndexGroupContainer( configuration, statFunctionComparer, level, indexStart, 1, new ListDataItemIndexGroup[] { group }, branchCreator );
        }
      );

      return branchCreator;
    }

    static ListDataItemIndexNode CreateIndex( List<RawDataItem> dataSource, ListDataItemIndexConfiguration configuration, IEqualityComparer<StatFunction> statFunctionComparer )
    {
      // An empty list gives no tree.
      if( dataSource.Count <= 0 )
        return null;

      Func<LinkedListNode<object>, int, ListDataItemIndexNode> branchCreator = GetBranchCreator( dataSource, configuration, statFunctionComparer );
      return CreateLevel( dataSource, configuration, statFunctionComparer, 0, 0, dataSource.Count, branchCreator );
    }

    /// <summary>
    /// Above the last sort property, items are split into runs of consecutive equal values (by
    /// object.Equals), each becoming a group with its own sub-level. Values A, A, B give group A
    /// covering 2 items and group B covering 1. Equal values that are not adjacent would form
    /// separate groups, so this relies on the list already being sorted. The last level, which is
    /// the root when there is only one sort property, is a leaf over the whole range.
    /// </summary>
    static ListDataItemIndexNode CreateLevel( List<RawDataItem> dataSource, ListDataItemIndexConfiguration configuration, IEqualityComparer<StatFunction> statFunctionComparer, int level, int indexStart, int length, Func<LinkedListNode<object>, int, ListDataItemIndexNode> branchCreator )
    {
      if( level >= configuration.SortOrder.Count - 1 )
      {
        return new ListDataItemIndexLeaf( configuration, statFunctionComparer, level, indexStart, length, dataSource.BinarySearch );
      }

      string memberName = configuration.SortOrder[level].PropertyName;
      List<ListDataItemIndexGroup> subGroups = new List<ListDataItemIndexGroup>();

      // The end is clamped to the list size.
      int indexEnd = Math.Min( indexStart + length, dataSource.Count );
      int currentIndex = indexStart;
      while( currentIndex < indexEnd )
      {
        object currentValue = dataSource[ currentIndex ].GetDataMemberValue( memberName );
        int subLength = 0;
        for( int i = currentIndex; i < indexEnd; i++ )
        {
          if( !object.Equals( dataSource[ i ].GetDataMemberValue( memberName ), currentValue ) )
            break;
          subLength++;
        }
        ListDataItemIndexNode subContainer = CreateLevel( dataSource, configuration, statFunctionComparer, level + 1, currentIndex, subLength, branchCreator );
        if( subContainer != null )
        {
          ListDataItemIndexGroup subGroup = new ListDataItemIndexGroup( currentValue, subContainer );
          subGroups.Add( subGroup );
        }
        currentIndex += subLength;
      }

      return new ListDataItemIndexGroupContainer( configuration, statFunctionComparer, level, indexStart, length, subGroups, branchCreator );
    }

    static IEnumerable<TElement> Filter<TElement>( IEnumerable<TElement> source, Func<TElement, bool> predicate )
    {
      if( predicate == null )
        return source;
      return source.Where( predicate );
    }

    /// <summary>
    /// Ties on one property fall to the next through ThenBy or ThenByDescending. An empty sort
    /// order leaves the source unchanged.
    /// </summary>
    static IEnumerable<TElement> Sort<TElement>( IEnumerable<TElement> source, IEnumerable<SortDescription> sortOrder )
      where TElement : RawDataItem
    {
      if( !sortOrder.Any() )
        return source;

      bool first = true;
      IOrderedEnumerable<TElement> result = null;
      foreach( SortDescription sort in sortOrder )
      {
        string memberName = sort.PropertyName;
        bool ascending = ( sort.Direction == ListSortDirection.Ascending );
        Func<TElement, object> keySelector = new Func<TElement, object>( item => item.GetDataMemberValue( memberName ) );
        if( first )
        {
          first = false;
          result = ascending ? source.OrderBy( keySelector ) : source.OrderByDescending( keySelector );
        }
        else
        {
          result = ascending ? result.ThenBy( keySelector ) : result.ThenByDescending( keySelector );
        }
      }
      return result;
    }
  }
}
