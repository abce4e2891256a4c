/*
 * A source position expressed as sort values: for each leading sort description it holds the value
 * an item has for that property, plus a StartPosition. Create builds one from a data item by
 * copying the context's complete sort order and reading the item's value for each sort property
 * through the item helper. The constructor wraps the lists in read-only views and accepts fewer
 * values than descriptions but never more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Xceed.Silverlight.Data
{
  internal class SortPosition : SourcePosition
  {
    private StartPosition m_startingPosition;
    private ReadOnlyCollection<System.ComponentModel.SortDescription> m_sorting;
    private ReadOnlyCollection<object> m_sortValues;

    internal SortPosition( IList<System.ComponentModel.SortDescription> sorting, IList<object> sortValues, StartPosition startingPosition )
    {
      if( sorting == null )
        throw new ArgumentNullException( "sorting" );

      if( sortValues == null )
        throw new ArgumentNullException( "sortValues" );
      
      // Example: 3 sort descriptions with 2 values are accepted, while 2 descriptions with 3
      // values throw.
      if( sorting.Count < sortValues.Count )
        throw new InvalidOperationException( "The specified sortValues are not consistent with sorting." );

      // ReadOnlyCollection wraps the given list without copying it, so later changes to the
      // caller's list show through. Create avoids this by passing lists it has just built.
      m_sorting = new ReadOnlyCollection<System.ComponentModel.SortDescription>( sorting );
      m_sortValues = new ReadOnlyCollection<object>( sortValues );
      m_startingPosition = startingPosition;
    }

    /// <summary>
    /// Gets the position from which if the position is created.
    /// </summary>
    internal StartPosition StartPosition
    {
      get
      {
        return m_startingPosition;
      }
    }

    internal IList<System.ComponentModel.SortDescription> SortingReference
    {
      get
      {
        return m_sorting;
      }
    }

    internal IList<object> SortValues
    {
      get
      {
        return m_sortValues;
      }
    }

    internal static SortPosition Create<T>( DataSourceContext context, T dataItem, StartPosition startPosition, IContextualItemHelper<T> dataItemHelper )
      where T : RawDataItem
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( dataItem == null )
        throw new ArgumentNullException( "dataItem" );

      if( dataItemHelper == null )
        throw new ArgumentNullException( "dataItemHelper" );

      List<System.ComponentModel.SortDescription> sortDescriptionCopy ;
      // ToList makes a separate list, so this position does not share the context's sort order.
      sortDescriptionCopy =  context.GetCurrentCompleteSortOrder().ToList();

      List<object>  sortValues ;
      // One value is read per sort description, in the same order, so the values pair with the
      // descriptions by index.
      sortValues = sortDescriptionCopy.Select( sort =>
          { return dataItemHelper.GetMemberValue( context, sort.PropertyName, dataItem ); } ).ToList();

      return new SortPosition( sortDescriptionCopy,sortValues,startPosition );
    }
  }
}
