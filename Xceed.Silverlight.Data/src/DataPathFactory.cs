/*
 * Builds placeholder paths for grouped data, with one group item per group description followed by
 * a plain DataItem leaf. When a template path is given, its leading levels are reused while they
 * are unloaded, or loaded and an expanded group; the first other loaded level stops the reuse, and
 * later levels get unloaded GroupDataItems. Dummy stat results hold one entry per requested stat
 * function.
 */
using System.Collections.Generic;
using Xceed.Silverlight.Data.Stats;
using System;
using System.Windows;

namespace Xceed.Silverlight.Data
{
  internal sealed class DataPathFactory : DataItemFactory<DataPath>
  {
    #region Constructor

    internal DataPathFactory( ReactiveDataHelper dataHelper, GroupHandler groupHandler )
    {
      if( dataHelper == null )
        throw new ArgumentNullException( "dataHelper" );
      if( groupHandler == null )
        throw new ArgumentNullException( "groupHandler" );

      m_dataHelper = dataHelper;
      m_groupHandler = groupHandler;
    }

    #endregion Constructor

    #region DataItemFactory<DataItemPath> impl

    protected internal override StatResults CreateDummyStatResults( StatParameters parameters )
    {
      List<StatResult> results = new List<StatResult>();

      foreach( var sf in parameters.StatFunctions )
      {
        results.Add( new StatResult( null, true ) );
      }
      return new StatResults( results );
    }

    protected internal override DataPath CreateInstance( DataPath templateItem )
    {
      // One slot per group level plus one for the leaf, so with two group descriptions the path
      // has depth 3.
      DataItem[] groupingPath = new DataItem[ m_groupHandler.GroupDescriptions.Count + 1 ];

      bool foundRealItem = false;
      // Normal case, we set the groups that are not loaded
      GroupDataItem groupItem = null;
      for( int i = 0; i < groupingPath.Length - 1; i++ )
      {
        groupItem = null;
        if( ( templateItem != null ) && ( i < templateItem.Depth ) && !foundRealItem )
        {
          // recreate a lighter template for the group
          if( templateItem[ i ].IsLoaded )
          {
            // With i = 1 and a template of depth 3, the partial template is the first two items;
            // at the template's last level the template itself is used without copying.
            DataPath partialTemplate = ( i == templateItem.Depth - 1 ) ? templateItem : templateItem.CreateAncestorPath( i + 1 );
            // A loaded item that is not an expanded group ends the use of the template.
            foundRealItem = true;
            if( m_dataHelper.IsGroupPath( partialTemplate ) && !m_groupHandler.IsCollapsed( partialTemplate ) )
            {
              foundRealItem = false;
              // Builds a group item from the loaded item's data.
              groupItem = new GroupDataItem( templateItem[ i ].Data );
            }
          }
          else
            groupItem = (GroupDataItem)templateItem[ i ];

        }
        if( groupItem == null )
          groupItem = new GroupDataItem( null, false );
        groupingPath[ i ] = groupItem;
      }

      groupingPath[ groupingPath.Length - 1 ] = new DataItem();

      // The array was built here, so the path takes it without copying.
      return new DataPath( groupingPath, true );
    }

    protected internal override bool IsDummy( DataPath item )
    {
      return m_dataHelper.IsDummy( item );
    }

    #endregion

    #region Data members

    private readonly ReactiveDataHelper m_dataHelper;
    private readonly GroupHandler m_groupHandler;

    #endregion // Data members
  }
}
