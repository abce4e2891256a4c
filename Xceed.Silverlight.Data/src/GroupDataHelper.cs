/*
 * Adds a grouping layer over a child data helper, whose paths hold only data entries. Convert
 * prefixes a child path with one GroupDataItem per group name, taking each value from the child
 * helper, and ConvertBack strips those leading entries again, giving null for paths that end in a
 * group or a header/footer. Each path is classified as an item, a group or a group header/footer;
 * member lookups for group names read the path's own group entries, and item paths fall back to
 * the base helper. Comparisons involving group-related paths build SortPositions from the
 * context's complete sort order, and ties between two headers or footers are broken by their order
 * in the context's GroupHeadersFootersSelector.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  internal sealed class GroupDataHelper : 
    ContextualParentDataHelper,
    IContextualGroupDataHelper
  {
    internal GroupDataHelper( IContextualDataHelper childDataHelper )
      : base( childDataHelper )
    {
    }

    /// <summary>
    /// Classification used by Compare and CreateSortPosition: Group when the last entry is a
    /// GroupDataItem, HeaderFooter when the last entry is a HeaderFooterDataItem sitting directly
    /// under a group path, otherwise Item.
    /// </summary>
    private enum DataPathType : byte
    {
      Item,
      Group,
      HeaderFooter
    }

#region Private

    /// <summary>
    /// Only reached after both sort positions compare equal. It walks the header list (when the
    /// first item is a header) or footer list of the first item's parent path and returns -1 or +1
    /// for whichever data appears first; for example with headers [A, B], first = B and second = A
    /// finds A first and returns +1. Neither being found throws.
    /// </summary>
    private int CompareHeadersFooters( DataSourceContext context, DataPath firstItem, DataPath secondItem )
    {
      DataPath secondParentPath = firstItem.ParentPath;

      HeaderFooterDataItem firstHeaderFooterDataItem = ( HeaderFooterDataItem )firstItem.LastChild;
      HeaderFooterDataItem secondHeaderFooterDataItem = ( HeaderFooterDataItem )secondItem.LastChild;

      object firstItemData = firstHeaderFooterDataItem.Data;
      object secondItemData = secondHeaderFooterDataItem.Data;

      // Data objects are compared by reference here and in the loop below, since both are typed as
      // object.
      if( firstItemData == secondItemData )
        return 0;

      IGroupHeadersFootersSelector selector = context.GroupContext.GroupHeadersFootersSelector;
      if( selector == null )
        throw new InvalidOperationException( "Cannot compare headers and footers." );

      IEnumerable<object> headersFooters 
        = ( firstHeaderFooterDataItem.IsHeader ) 
        ? selector.GetHeaders( secondParentPath ) 
        : selector.GetFooters( secondParentPath );

      foreach( object headerFooter in headersFooters )
      {
        if( firstItemData == headerFooter )
          return -1;

        if( secondItemData == headerFooter )
          return +1;
      }
      throw new InvalidOperationException( "The header or footer was not found." );
    }

    /// <summary>
    /// Groups and items keep their own path with StartPosition.After; a header or footer is
    /// positioned on its parent path, with Before for a header and After for a footer.
    /// </summary>
    private SortPosition CreateSortPosition( DataSourceContext context, DataPath item, DataPathType itemType )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      if( ( itemType == DataPathType.Group ) || ( itemType == DataPathType.Item ) )
        return this.CreateSortPosition( context, item, StartPosition.After );

      if( itemType == DataPathType.HeaderFooter )
      {
        DataPath ancestorPath = item.CreateAncestorPath( item.Depth - 1 );
        StartPosition startPosition = GetStartPosition( item );

        return this.CreateSortPosition( context, ancestorPath, startPosition );
      }

      throw new DataInternalException();
    }

    /// <summary>
    /// Values are produced lazily in property-path order and stop at the first property that cannot
    /// be read, so the result can be a prefix; with paths [Country, City, Id] and City missing only
    /// the Country value is produced.
    /// </summary>
    private IEnumerable<object> GetSortValues( DataSourceContext context, IEnumerable<string> propertyPaths, DataPath item )
    {
      foreach( string propertyPath in propertyPaths )
      {
        object propertyValue;
        bool propertyValueWasFound
          = this.TryGetMemberValue( context, propertyPath, item, out propertyValue );

        if( !propertyValueWasFound )
          break;

        yield return propertyValue;
      }
    }

    private bool IsGroupHeaderFooterPath( DataSourceContext context, DataPath item )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( item == null )
        throw new ArgumentNullException( "item" );

      int itemDepth = item.Depth;

      int itemLastChildDepth = itemDepth - 1;
      // A path of depth 0, or one whose last entry is not a header/footer, is never a
      // header/footer path; otherwise the part above the last entry must itself be a group path.
      if( itemDepth <= 0 || !( item[ itemLastChildDepth ] is HeaderFooterDataItem ) )
        return false;

      return GroupDataHelper.IsGroupPath( context.GroupContext, item, itemLastChildDepth );
    }

    private DataPathType GetDataPathType( DataSourceContext context, DataPath item )
    {
      // Group is tested before header/footer, so the order of these checks decides the
      // classification.
      if( this.IsGroupPath( context, item ) )
        return DataPathType.Group;

      if( this.IsGroupHeaderFooterPath( context, item ) )
        return DataPathType.HeaderFooter;

      return DataPathType.Item;    
    }

    private bool IsGroupRelatedPath( DataSourceContext context, DataPath item )
    {
      DataPathType dataPathType = this.GetDataPathType( context, item );
      return GroupDataHelper.IsGroupRelatedPath( dataPathType );
    }

    /// <summary>
    /// Only the entry at index min(item.Depth, depth) - 1 is examined. A GroupDataItem there means
    /// a group path; a data item found at a level within the group description count means a
    /// malformed path and throws. Example with 2 group descriptions: [G, G, D] has endDepth 3,
    /// which is past the group levels, so D there simply returns false.
    /// </summary>
    private static bool IsGroupPath( DataSourceGroupContext context, DataPath item, int depth )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( item == null )
        throw new ArgumentNullException( "item" );

      int endDepth = Math.Min( item.Depth, depth );

      if( endDepth > 0 )
      {
        int lastDepthIndex = endDepth - 1;
        if( item[ lastDepthIndex ] is GroupDataItem )
          return true;

        if( ( endDepth <= context.GroupDescriptions.Count ) && !( item[ lastDepthIndex ] is HeaderFooterDataItem ) )
        {
          // A data item was found on a path that should end with a group data item or header/footer.
          throw new DataInternalException();
        }
      }

      return false;
    }

    private static bool IsGroupRelatedPath( DataPathType dataPathType )
    {
      return ( dataPathType != DataPathType.Item );
    }

    private static StartPosition GetStartPosition( DataPath item )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      // The cast means this must only be given paths whose last entry is a HeaderFooterDataItem;
      // any other entry throws InvalidCastException.
      bool isHeader = ( ( HeaderFooterDataItem )item.LastChild ).IsHeader;
      if( !isHeader )
        return StartPosition.After;

      return StartPosition.Before;
    }

#endregion Private

#region IContextualDataHelper Members

    /// <summary>
    /// Turns a failed TryGetMemberValue into an ArgumentException naming propertyPath.
    /// </summary>
    public override object GetMemberValue( DataSourceContext context, string propertyPath, DataPath item )
    {
      object propertyValue;
      bool itemWasFound = this.TryGetMemberValue( context, propertyPath, item, out propertyValue );

      if( !itemWasFound )
        throw new ArgumentException( "The specified member was not found on the item.", "propertyPath" );

      return propertyValue;
    }
    
    /// <summary>
    /// Resolution order: a property path equal to a group name reads the Data of the GroupDataItem
    /// at that name's index; failing that, group and header/footer paths report not found; item
    /// paths defer to the base helper. Example with group names [Country, City] and path
    /// [G(France), G(Paris), D]: "City" has index 1 and yields the value of G(Paris).
    /// </summary>
    public override bool TryGetMemberValue( DataSourceContext context, string propertyPath, DataPath item, out object value )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( item == null )
        throw new ArgumentNullException( "item" );

      DataSourceGroupContext groupContext = context.GroupContext;

      int groupDescriptionCount = groupContext.GroupDescriptions.Count;
      int groupDescriptionIndex = 0;

      bool isGroupProperty = false;

      if( groupDescriptionCount > 0 )
      {
        // groupDescriptionIndex ends at the matching name's position; when no name matches,
        // isGroupProperty stays false and the index is not used.
        foreach( string groupName in groupContext.GroupNames )
        {
          if( groupName == propertyPath )
          {
            isGroupProperty = true;
            break;
          }

          groupDescriptionIndex++;
        }
      }

      // The index must fall inside the path; the group path [G(France)] asked for City (index 1)
      // skips this and, being group-related, reports not found below.
      if( isGroupProperty && ( groupDescriptionIndex < item.Depth ) )
      {
        GroupDataItem groupDataItem = item[ groupDescriptionIndex ] as GroupDataItem;

        if( groupDataItem != null )
        {
          value = groupDataItem.Data;
          return true;
        }
      }

      if( this.IsGroupRelatedPath( context, item ) )
      {
        value = null;
        return false;
      }

      return base.TryGetMemberValue( context, propertyPath, item, out value );
    }

#endregion IContextualDataHelper Members

#region IContextualConvertHelper Members

    /// <summary>
    /// With no grouping the path passes to the base conversion unchanged. Otherwise each group
    /// name's value is read from the child helper on the original path and wrapped in a
    /// GroupDataItem, and the original entries follow; for groups [Country] and child path [D] the
    /// result is [G(country value), D]. The lazy query runs once, at ToArray.
    /// </summary>
    public override DataPath Convert( DataSourceContext context, DataPath value )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( value == null )
        throw new ArgumentNullException( "value" );

      DataSourceGroupContext groupContext = context.GroupContext;

      if( !groupContext.AnyGroup )
        return base.Convert( context, value );

      IEnumerable<DataItem> groupDataPathItems
        = groupContext.GroupNames
        .Select( propertyPath => new
                {
                  propertyPath,
                  groupValue = this.ChildDataHelper.GetMemberValue( context, propertyPath, value )
                } )
        .Select( a => new GroupDataItem( a.groupValue ) );

      groupDataPathItems = groupDataPathItems.Concat( value.Path );

      return new DataPath( groupDataPathItems.ToArray(), true );
    }
    
    public override DataPath ConvertBack( DataSourceContext context, DataPath value )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( value == null )
        throw new ArgumentNullException( "value" );

      // Group and header/footer paths have no counterpart in the child helper, so null is returned
      // rather than a path.
      if( value.LastChild is GroupDataItem || value.LastChild is HeaderFooterDataItem )
        return null;

      int groupDescriptionCount = context.GroupContext.GroupDescriptions.Count;
      if( groupDescriptionCount == 0 )
        return base.ConvertBack( context, value );

      // A data path needs at least one entry beyond the group levels; with 2 group descriptions
      // [G, G, D] becomes [D], while [G, D] throws.
      if( value.Depth < ( groupDescriptionCount + 1 ) )
        throw new DataInternalException( "The specified data path is invalid." );

      IEnumerable<DataItem> dataItems = value.Path.Skip( groupDescriptionCount );

      return new DataPath( dataItems.ToArray(), true );
    }

    /// <summary>
    /// Returns null for group and header/footer paths, since ConvertBack gives no child path for
    /// them; otherwise the stripped path is resolved by the child helper.
    /// </summary>
    public override object DeepConvertBack( DataSourceContext context, DataPath value )
    {
      DataPath childDataPath = this.ConvertBack( context, value );
      if( childDataPath != null )
        return this.ChildDataHelper.DeepConvertBack( context, childDataPath );

      return null;
    }

#endregion IContextualConvertHelper Members

#region IContextualCompareHelper Members

    /// <summary>
    /// Identical references are equal, two item paths use the base comparison, and a group compared
    /// with one of its own descendants throws. Every other pair is ordered by sort position, and
    /// only when those are equal and both sides are headers/footers is their selector order
    /// consulted; any other tie returns 0.
    /// </summary>
    public override int Compare( DataSourceContext context, DataPath firstItem, DataPath secondItem )
    {
      if( object.ReferenceEquals( firstItem, secondItem ) )
        return 0;
      
      DataPathType firstItemType = this.GetDataPathType( context, firstItem );
      DataPathType secondItemType = this.GetDataPathType( context, secondItem );

      if( !IsGroupRelatedPath( firstItemType ) && !IsGroupRelatedPath( secondItemType ) )
        return base.Compare( context, firstItem, secondItem );

      if( firstItemType == DataPathType.Group && firstItem.IsAncestorOf( secondItem ) )
        throw new InvalidOperationException( "Cannot compare a path with one of its descendants." );

      if( secondItemType == DataPathType.Group && secondItem.IsAncestorOf( firstItem ) )
        throw new InvalidOperationException( "Cannot compare a path with one of its descendants." );

      SortPosition firstSortPosition = this.CreateSortPosition( context, firstItem, firstItemType );
      SortPosition secondSortPosition = this.CreateSortPosition( context, secondItem, secondItemType );

      int comparison = this.Compare( context, firstSortPosition, secondSortPosition );
      if( comparison != 0 )
        return comparison;

      if( ( firstItemType == DataPathType.HeaderFooter ) && ( secondItemType == DataPathType.HeaderFooter ) )
        return CompareHeadersFooters( context, firstItem, secondItem );

      return 0;
    }

    /// <summary>
    /// The path is first turned into a SortPosition, so items, groups and headers/footers are all
    /// compared against the position the same way.
    /// </summary>
    public override int Compare( DataSourceContext context, DataPath item, SourcePosition position )
    {
      DataPathType itemType = this.GetDataPathType( context, item );
      SortPosition itemSortPosition = this.CreateSortPosition( context, item, itemType );

      return this.Compare( context, itemSortPosition, position );
    }

#endregion IContextualCompareHelper Members

#region IContextualEditHelper Members

    public override void Invalidate( DataSourceContext context, DataPath item )
    {
      // Only item paths reach the child helper; group and header/footer paths convert to null and
      // are ignored.
      DataPath childDataPath = this.ConvertBack( context, item );
      if( childDataPath != null )
        this.ChildDataHelper.Invalidate( context, childDataPath );
    }

#endregion IContextualEditHelper Members

#region IContextualGroupHelper Members

    public bool IsGroupPath( DataSourceContext context, DataPath item )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( item == null )
        throw new ArgumentNullException( "item" );

      return GroupDataHelper.IsGroupPath( context.GroupContext, item, item.Depth );
    }

    /// <summary>
    /// Paths shorter than the group description count are returned unchanged; longer ones keep only
    /// their first entries up to that count, so with 2 group descriptions [G, G, D] gives [G, G].
    /// </summary>
    public DataPath GetGroupPath( DataSourceContext context, DataPath item )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( item == null )
        throw new ArgumentNullException( "item" );

      int groupDescriptionCount = context.GroupContext.GroupDescriptions.Count;

      if( item.Depth < groupDescriptionCount )
        return item;

      return item.CreateAncestorPath( groupDescriptionCount );
    }

    /// <summary>
    /// Paths no deeper than the group description count use only the first Depth sort descriptions
    /// of the complete sort order; deeper paths use all of them. Example with 2 group descriptions
    /// and sort order [Country, City, Name]: [G] uses [Country] and [G, G, D] uses all three. The
    /// values come from GetSortValues and may cover fewer descriptions than are listed.
    /// </summary>
    public SortPosition CreateSortPosition( 
      DataSourceContext context, DataPath item, StartPosition startPosition )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( item == null )
        throw new ArgumentNullException( "item" );

      IEnumerable<System.ComponentModel.SortDescription> sortDescriptions
        = context.GetCurrentCompleteSortOrder();

      List<System.ComponentModel.SortDescription> availableSortDescriptions;
      if( item.Depth <= context.GroupContext.GroupDescriptions.Count )
        availableSortDescriptions = sortDescriptions.Take( item.Depth ).ToList();
      else
        availableSortDescriptions = sortDescriptions.ToList();

      IEnumerable<string> sortPropertyPaths
        = availableSortDescriptions.Select( sd => sd.PropertyName );

      List<object> sortValues = this.GetSortValues( context, sortPropertyPaths, item ).ToList();

      return new SortPosition( availableSortDescriptions, sortValues, startPosition );
    }

#endregion IContextualGroupHelper Members
  }
}
