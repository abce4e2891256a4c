/*
 * Records which DataPath entries were explicitly expanded or collapsed, using two lists kept
 * mutually exclusive: adding a path to one list removes it from the other. A path found in neither
 * list has no recorded state, so IsExpanded and IsCollapsed can both return false. Every lookup
 * and removal uses List methods, so DataPath equality decides which entries match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  internal class ExpansionStateCollection
  {
    private List<DataPath> m_collapsedItemsCollection = new List<DataPath>();
    private List<DataPath> m_expandedItemsCollection = new List<DataPath>();

    public bool ContainsItems
    {
      get
      {
        return ( this.ContainsCollapsedItems || this.ContainsExpandedItems );
      }
    }

    public bool ContainsCollapsedItems
    {
      get
      {
        return m_collapsedItemsCollection.Count > 0;
      }
    }

    public bool ContainsExpandedItems
    {
      get
      {
        return m_expandedItemsCollection.Count > 0;
      }
    }

    public void AddExpandedItem( DataPath item )
    {

      // A duplicate add is ignored. Skipping the removal in that case still keeps the lists
      // exclusive, because a path already in the expanded list cannot also be in the collapsed
      // list.
      if( !m_expandedItemsCollection.Contains( item ) )
      {
        m_expandedItemsCollection.Add( item );
        m_collapsedItemsCollection.Remove( item );
      }

    }

    public void AddCollapsedItem( DataPath item )
    {

      if( !m_collapsedItemsCollection.Contains( item ) )
      {
        m_collapsedItemsCollection.Add( item );
        m_expandedItemsCollection.Remove( item );
      }

    }

    public void RemoveExpandedItem( DataPath item )
    {
      m_expandedItemsCollection.Remove( item );
    }

    public void RemoveCollapsedItem( DataPath item )
    {
      m_collapsedItemsCollection.Remove( item );
    }

    public void Clear()
    {
      m_expandedItemsCollection.Clear();
      m_collapsedItemsCollection.Clear();
    }

    public bool IsExpanded( DataPath item )
    {
      return m_expandedItemsCollection.Contains( item );
    }

    public bool IsCollapsed( DataPath item )
    {
      return m_collapsedItemsCollection.Contains( item );
    }
  }
}
