/*
 * Holds the sort order and filter settings, plus the comparers and predicate derived from them,
 * all fixed at construction. Per-property value comparers are reversed for descending properties
 * and chained into one item comparer that compares property by property. The filter delegate and
 * filter expression are merged into one predicate, which is null when neither is given. The sort
 * order must not be empty and needs exactly one comparer per sorted property.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Xceed.Silverlight.Data
{
  internal class ListDataItemIndexConfiguration
  {
    ReadOnlyCollection<SortDescription> m_sortOrder;
    ReadOnlyCollection<IComparer> m_groupValueComparers;
    IComparer<RawDataItem> m_itemComparer;
    Predicate<object> m_filter;
    FilterExpressionBase m_filterExpression;
    /// <summary>
    /// Built once in the constructor; CreatePredicate hands back this same delegate each time.
    /// </summary>
    Func<RawDataItem, bool> m_predicate;

    internal ListDataItemIndexConfiguration( IEnumerable<SortDescription> sortOrder, IEnumerable<IComparer> groupValueComparers, Predicate<object> filter, FilterExpressionBase filterExpression, Type elementType, Func<string, Type> getElementMemberType )
    {
      if( sortOrder == null )
        throw new ArgumentNullException( "sortOrder" );
      if( groupValueComparers == null )
        throw new ArgumentNullException( "groupValueComparers" );

      if( elementType == null )
        throw new ArgumentNullException( "elementType" );
      if( getElementMemberType == null )
        throw new ArgumentNullException( "getElementMemberType" );

      // Materialized so the sort order can be counted and indexed; an empty sort order throws.
      IList<SortDescription> configurationSortOrder = sortOrder.ToList();
      if( configurationSortOrder.Count <= 0 )
        throw new DataInternalException();

      // ToList runs the lazy comparer sequence now, so its count check throws from this
      // constructor.
      IList<IComparer> configurationGroupValueComparers = CreateGroupValueComparers( configurationSortOrder, groupValueComparers ).ToList();
      m_sortOrder = new ReadOnlyCollection<SortDescription>( configurationSortOrder );
      m_groupValueComparers = new ReadOnlyCollection<IComparer>( configurationGroupValueComparers );
      m_itemComparer = CreateItemComparer( configurationSortOrder, configurationGroupValueComparers );
      m_filter = filter;
      m_filterExpression = filterExpression;
      m_predicate = CreateFilterPredicate( filter, filterExpression, elementType, getElementMemberType );
    }

    /// <summary>
    /// Negates the wrapped comparer's result so a descending property sorts in reverse; for
    /// example, 1 becomes -1.
    /// </summary>
    class ReverseComparer : IComparer
    {
      IComparer m_comparer;

      internal ReverseComparer( IComparer comparer )
      {
        if( comparer == null )
          throw new ArgumentNullException( "comparer" );

        m_comparer = comparer;
      }

      #region IComparer Members

      public int Compare( object x, object y )
      {
        return -m_comparer.Compare( x, y );
      }

      #endregion
    }

    /// <summary>
    /// Uses the first comparer and asks the second only on a tie. Chaining these builds a
    /// property-by-property comparison.
    /// </summary>
    class CombineComparer : IComparer<RawDataItem>, IComparer
    {
      IComparer<RawDataItem> m_first;
      IComparer<RawDataItem> m_second;

      internal CombineComparer( IComparer<RawDataItem> first, IComparer<RawDataItem> second )
      {
        if( first == null )
          throw new ArgumentNullException( "first" );
        if( second == null )
          throw new ArgumentNullException( "second" );

        m_first = first;
        m_second = second;
      }

      #region IComparer<RawDataItem> Members

      public int Compare( RawDataItem x, RawDataItem y )
      {
        if( x == null )
          throw new ArgumentNullException( "x" );
        if( y == null )
          throw new ArgumentNullException( "y" );

        int result = m_first.Compare( x, y );
        if( result != 0 )
          return result;

        return m_second.Compare( x, y );
      }

      #endregion

      #region IComparer Members

      /// <summary>
      /// Arguments that are not RawDataItem become null through the as cast, and so throw
      /// ArgumentNullException.
      /// </summary>
      public int Compare( object x, object y )
      {
        return this.Compare( x as RawDataItem, y as RawDataItem );
      }

      #endregion
    }

    /// <summary>
    /// Compares two items by the value of one named member, using the given comparer.
    /// Non-RawDataItem arguments to the object overload throw, as in CombineComparer.
    /// </summary>
    class RawDataItemComparer : IComparer<RawDataItem>, IComparer
    {
      IComparer m_comparer;
      string m_memberName;

      internal RawDataItemComparer( IComparer comparer, string memberName )
      {
        if( comparer == null )
          throw new ArgumentNullException( "comparer" );

        m_comparer = comparer;
        m_memberName = memberName;
      }

      #region IComparer<RawDataItem> Members

      public int Compare( RawDataItem x, RawDataItem y )
      {
        if( x == null )
          throw new ArgumentNullException( "x" );
        if( y == null )
          throw new ArgumentNullException( "y" );

        object valueX = x.GetDataMemberValue( m_memberName );
        object valueY = y.GetDataMemberValue( m_memberName );

        return m_comparer.Compare( valueX, valueY );
      }

      #endregion

      #region IComparer Members

      public int Compare( object x, object y )
      {
        return this.Compare( x as RawDataItem, y as RawDataItem );
      }

      #endregion
    }

    internal IList<SortDescription> SortOrder
    {
      get
      {
        return m_sortOrder;
      }
    }

    internal IList<IComparer> GroupValueComparers
    {
      get
      {
        return m_groupValueComparers;
      }
    }

    internal IComparer<RawDataItem> ItemComparer
    {
      get
      {
        return m_itemComparer;
      }
    }

    internal Predicate<object> Filter
    {
      get
      {
        return m_filter;
      }
    }

    internal FilterExpressionBase FilterExpression
    {
      get
      {
        return m_filterExpression;
      }
    }

    internal Func<RawDataItem, bool> CreatePredicate()
    {
      return m_predicate;
    }

    static Func<RawDataItem, bool> CreateFilterPredicate( Predicate<object> filter, FilterExpressionBase filterExpression, Type elementType, Func<string, Type> getElementMemberType )
    {
      if( elementType == null )
        throw new ArgumentNullException( "elementType" );
      if( getElementMemberType == null )
        throw new ArgumentNullException( "getElementMemberType" );

      Func<RawDataItem, bool> filterPredicate = null;
      if( filter != null )
      {
        // The plain filter is applied to the item's underlying Data, while the expression
        // predicate is given the RawDataItem itself.
        filterPredicate = item => filter( item.Data );
      }

      Func<RawDataItem, bool> filterExpressionPredicate = null;
      if( filterExpression != null )
      {
        PredicateBuilder builder = new PredicateBuilder( filterExpression );
        Func<object, bool> newFilterExpressionPredicate = builder.ToPredicate<object>( elementType, getElementMemberType );
        filterExpressionPredicate = item => newFilterExpressionPredicate( item );
      }

      // When both are present the item must pass both, and the expression predicate is not
      // evaluated when the filter already rejects it.
      if( ( filterPredicate != null ) && ( filterExpressionPredicate != null ) )
        return item => filterPredicate( item ) && filterExpressionPredicate( item );
      if( filterPredicate != null )
        return filterPredicate;
      if( filterExpressionPredicate != null )
        return filterExpressionPredicate;
      return null;
    }

    /// <summary>
    /// This is an iterator, so its count check and comparer wrapping run only when the result is
    /// enumerated. Example: a sort order of Name ascending then Age descending keeps the Name
    /// comparer and wraps the Age comparer in a ReverseComparer.
    /// </summary>
    static IEnumerable<IComparer> CreateGroupValueComparers( IList<SortDescription> sortOrder, IEnumerable<IComparer> comparers )
    {
      if( sortOrder.Count != comparers.Count() )
        throw new DataInternalException();

      int index = 0;
      foreach( IComparer comparer in comparers )
      {
        IComparer newComparer = comparer;
        if( sortOrder[ index ].Direction == ListSortDirection.Descending )
        {
          newComparer = new ReverseComparer( newComparer );
        }
        yield return newComparer;
        index++;
      }
    }

    /// <summary>
    /// Example with Name then Age: the result is CombineComparer(Name, Age), so two items with the
    /// same Name are ordered by Age. A third property would wrap that pair in another
    /// CombineComparer.
    /// </summary>
    static IComparer<RawDataItem> CreateItemComparer( IList<SortDescription> sortOrder, IList<IComparer> comparers )
    {
      if( comparers.Count <= 0 )
        throw new ArgumentException( "At least one comparer must be specified.", "comparers" );
      if( sortOrder.Count != comparers.Count )
        throw new ArgumentException( "One comparer is required per sorted property.", "comparers" );

      IComparer<RawDataItem> comparer = new RawDataItemComparer( comparers[ 0 ], sortOrder[ 0 ].PropertyName );
      for( int index = 1; index < comparers.Count; index++ )
      {
        var newComparer = new RawDataItemComparer( comparers[ index ], sortOrder[ index ].PropertyName );
        comparer = new CombineComparer( comparer, newComparer );
      }
      return comparer;
    }
  }
}
