/*
 * Wraps a grouping data helper and guards every path-based member against paths whose last entry
 * is not yet loaded. Most members throw DataInternalException for such a path, while Compare
 * orders it with -1, and DeepConvertBack and Invalidate pass over it. The context-free
 * IGroupDataHelper overloads build a fresh DataSourceContext from the stored group, sort and
 * filter handlers and primary keys on every call and route to the contextual members. Some of them
 * call this class's overrides and others call the base directly, so the guards apply only on the
 * first route.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Silverlight.Data
{
  internal sealed class ReactiveDataHelper :
    ContextualGroupParentDataHelper,
    IGroupDataHelper
  {
    /// <summary>
    /// Captured at construction, checked for null there, and reused to build every context this
    /// helper creates.
    /// </summary>
    private readonly GroupHandler m_groupHandler;
    private readonly SortingHandler m_sortHandler;
    private readonly FilteringHandler m_filterHandler;
    private readonly IEnumerable<SortDescription> m_primaryKeys;

    internal ReactiveDataHelper(
      IContextualGroupDataHelper childDataHelper,
      GroupHandler groupHandler,
      SortingHandler sortHandler,
      FilteringHandler filterHandler,
      IEnumerable<SortDescription> primaryKeys)
      : base( childDataHelper)
    {
      if( groupHandler == null )
        throw new ArgumentNullException("groupHandler");
      if( sortHandler == null )
        throw new ArgumentNullException("sortHandler");
      if( filterHandler == null )
        throw new ArgumentNullException("filterHandler");
      if( primaryKeys == null )
        throw new ArgumentNullException( "primaryKeys" );

      m_groupHandler = groupHandler;
      m_sortHandler = sortHandler;
      m_filterHandler = filterHandler;
      m_primaryKeys = primaryKeys;
    }

    public override DataPath ConvertBack( DataSourceContext context, DataPath value )
    {
      if(value == null)
        throw new ArgumentNullException( "value" );
      // An unloaded path cannot be mapped back to a child path, so it is treated as an internal
      // error here, whereas DeepConvertBack returns null for it.
      if(this.IsDummy(value))
        throw new DataInternalException();

      return base.ConvertBack( context, value );
    }

    public override object DeepConvertBack( DataSourceContext context, DataPath value )
    {
      if(value == null)
        throw new ArgumentNullException( "value" );
      if(this.IsDummy(value))
        return null;
      else
        return base.DeepConvertBack( context, value );
    }

    public override object GetMemberValue( DataSourceContext context, string propertyPath, DataPath item )
    {
      if(item == null)
        throw new ArgumentNullException( "item" );
      if(this.IsDummy(item))
        throw new DataInternalException();

      return base.GetMemberValue( context, propertyPath, item );
    }

    public override bool TryGetMemberValue( DataSourceContext context, string propertyPath, DataPath item, out object value )
    {
      if(item == null)
        throw new ArgumentNullException( "item" );
      if(this.IsDummy(item))
        throw new DataInternalException();

      return base.TryGetMemberValue( context, propertyPath, item, out value );
    }

    public override int Compare( DataSourceContext context, DataPath firstItem, DataPath secondItem )
    {
      // This check precedes the null checks, so two null arguments compare equal.
      if(object.ReferenceEquals( firstItem, secondItem ))
        return 0;

      if(firstItem == null)
        throw new ArgumentNullException( "firstItem" );
      if(secondItem == null)
        throw new ArgumentNullException( "secondItem" );

      // An unloaded path on either side returns -1 regardless of which side it is on.
      if(this.IsDummy(firstItem) || this.IsDummy(secondItem))
        return -1;

      return base.Compare( context, firstItem, secondItem );
    }

    public override int Compare( DataSourceContext context, DataPath item, SourcePosition position )
    {
      if(item == null)
        throw new ArgumentNullException( "item" );
      if(position == null)
        throw new ArgumentNullException( "position" );
      // Boundary positions are handled before the unloaded check: every path sorts after the
      // before-first position (1) and before the after-last position (-1).
      if(position.IsBeforeFirst)
        return 1;
      if(position.IsAfterLast)
        return -1;
      ItemPosition itemPosition = position as ItemPosition;
      // An item position compares as a path-to-path comparison, so the unloaded rule of that
      // overload applies to both paths.
      if(itemPosition != null)
        return this.Compare(context, item, ( DataPath )itemPosition.Item);

      if(this.IsDummy(item))
        return -1;

      return base.Compare( context, item, position );
    }

    public override void Invalidate( DataSourceContext context, DataPath item )
    {
      // Null and unloaded paths are silently ignored rather than rejected.
      if(item != null && !this.IsDummy(item))
        base.Invalidate( context, item );
    }

    public override bool IsGroupPath( DataSourceContext context, DataPath item )
    {
      if(this.IsDummy(item))
        throw new DataInternalException();

      return base.IsGroupPath( context, item );
    }

    public override DataPath GetGroupPath( DataSourceContext context, DataPath item )
    {
      if(this.IsDummy(item))
        throw new DataInternalException();

      return base.GetGroupPath( context, item );
    }

    public override SortPosition CreateSortPosition( DataSourceContext context, DataPath item, StartPosition startPosition )
    {
      if(this.IsDummy(item))
        throw new DataInternalException();

      return base.CreateSortPosition( context, item, startPosition );
    }

    internal bool IsDummy( DataPath item )
    {
      // Null is not considered unloaded; otherwise the path counts as unloaded when its last entry
      // reports IsLoaded false.
      return (item != null) && !item.LastChild.IsLoaded;
    }

    #region IGroupDataHelper Members

    public DataSourceContext GetContext()
    {
      // A new context is created on each call from the same handler instances and primary keys.
      return new DataSourceContext( m_groupHandler,
                                    m_sortHandler,
                                    m_filterHandler,
                                    m_primaryKeys );
    }

    #region IItemHelper Members

    public new object GetMemberValue( string propertyPath, DataPath item )
    {
      // These context-free overloads hide the base members with new and route to the contextual
      // overrides in this class, so the unloaded checks apply.
      return this.GetMemberValue( GetContext(), propertyPath, item );
    }

    public new bool TryGetMemberValue( string propertyPath, DataPath item, out object value )
    {
      return this.TryGetMemberValue( GetContext(), propertyPath, item, out value );
    }

    #endregion

    #region IConvertHelper Members

    public new DataPath Convert( DataPath value )
    {
      // Convert and DeepConvert go straight to the base versions, so no unloaded check applies to
      // them, unlike ConvertBack and DeepConvertBack below.
      return base.Convert( GetContext(), value );
    }

    public new DataPath ConvertBack( DataPath value )
    {
      return this.ConvertBack( GetContext(), value );
    }

    public new DataPath DeepConvert( object value )
    {
      return base.DeepConvert( GetContext(), value );
    }

    public new object DeepConvertBack( DataPath value )
    {
      return this.DeepConvertBack( GetContext(), value );
    }

    #endregion

    #region ICompareHelper Members

    public new int Compare( DataPath firstItem, DataPath secondItem )
    {
      return this.Compare( GetContext(), firstItem, secondItem );
    }

    public new int Compare( DataPath item, SourcePosition position )
    {
      return this.Compare( GetContext(), item, position );
    }

    public new int Compare( SourcePosition position, DataPath item )
    {
      // This argument order and the position-to-position overload call the base versions directly
      // rather than an override in this class.
      return base.Compare( GetContext(), position, item );
    }

    public new int Compare( SourcePosition firstPosition, SourcePosition secondPosition )
    {
      return base.Compare( GetContext(), firstPosition, secondPosition );
    }

    public new int Compare( IList<SortDescription> sortDescriptions, DataPath firstItem, DataPath secondItem )
    {
      // Convert the IList<SortDescription> into a SortingHandler so that the context
      // is created the same way as in GetContext.
      SortingHandler sortHandler = new SortingHandler();

      // The descriptions are copied in their given order into a throwaway handler, leaving
      // m_sortHandler untouched; a null list throws NullReferenceException in the foreach.
      foreach( SortDescription sortDescription in sortDescriptions )
        sortHandler.SortDescriptions.Add( sortDescription );

      DataSourceContext context 
        = new DataSourceContext( m_groupHandler, sortHandler, m_filterHandler, m_primaryKeys );

      return this.Compare( context, firstItem, secondItem );
    }

    public new int Compare( string propertyPath, object firstValue, object secondValue )
    {
      return base.Compare( GetContext(), propertyPath, firstValue, secondValue );
    }

    #endregion

    #region IEditHelper Members

    public new void Invalidate( DataPath item )
    {
      this.Invalidate( GetContext(), item );
    }

    #endregion

    #region IGroupHelper<DataPath> Members

    public new bool IsGroupPath( DataPath item )
    {
      return this.IsGroupPath( GetContext(), item );
    }

    public new DataPath GetGroupPath( DataPath item )
    {
      return this.GetGroupPath( GetContext(), item );
    }

    public new SortPosition CreateSortPosition( DataPath item, StartPosition startPosition )
    {
      return this.CreateSortPosition( GetContext(), item, startPosition );
    }

    #endregion
    #endregion

    #region IContextHelper Members

    public IEnumerable<SortDescription> GetCurrentCompleteSortOrder()
    {
      // The complete order is assembled from the group names of the group handler's descriptions,
      // the current sort descriptions and the primary keys, as DataUtils.GetSortOrder combines
      // them.
      return DataUtils.GetSortOrder( DataUtils.GetGroupNames( m_groupHandler.GroupDescriptions ),
                                     m_sortHandler.SortDescriptions,
                                     m_primaryKeys );
    }

    #endregion
  }
}
