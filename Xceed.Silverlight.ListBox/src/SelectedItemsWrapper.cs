/*
 * Keeps an ordered list of the items a ListBox has selected, kept in step with the ListBox's
 * SelectedRanges. UpdateSelectedItems rebuilds the list from those ranges. In one case it copies
 * the ListBox Items directly; otherwise it launches a SelectedItemsAsyncResult, whose callback
 * fills the list, raises Completed and then a Reset. In the other direction, Insert and RemoveAt
 * turn item edits into single-item Selection or Unselection ranges added to SelectedRanges. Each
 * change raises PropertyChanged for Count and Item[], then CollectionChanged, then asks the panel
 * to refresh its containers. The list gives order and indexes, while a parallel hash set holding
 * the same items answers membership tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Xceed.Silverlight.Data;

namespace Xceed.Silverlight.ListBox
{
  public sealed class SelectedItemsWrapper : IList, INotifyCollectionChanged, INotifyPropertyChanged
  {
    /// <summary>
    /// The list starts with room for 128 items so that typical selections fill it without
    /// regrowing; the lookup set starts empty.
    /// </summary>
    public SelectedItemsWrapper( ListBox listBox )
    {
      if( listBox == null )
      {
        throw new NullReferenceException( "ListBox should not be null." );
      }
      m_listBox         = listBox;
      m_selectedItems   = new List<object>( 128 );
      m_selectedItemsLookup = new HashSet<object>();
    }

    /// <summary>
    /// Raised only from the lookup callback, after the found items are stored but before the Reset
    /// notification goes out.
    /// </summary>
    internal event EventHandler Completed;

    /// <summary>
    /// Returns false only when no range selects from start to end and a lookup is launched; every
    /// other path returns true, including the select-all path that launches a lookup at the end.
    /// </summary>
    internal bool UpdateSelectedItems()
    {
      int oldItemsCount = m_selectedItems.Count;

      // Both collections are emptied first, so on an asynchronous data source the list stays empty
      // after the early return below.
      m_selectedItems.Clear();
      m_selectedItemsLookup.Clear();
      IList<SelectionRange> selectedRanges = m_listBox.SelectedRanges;
      int selectedRangesCount = selectedRanges.Count;

      if( selectedRangesCount == 0 )
      {
        // A Reset is raised only if items were visible before, so rebuilding an already empty
        // selection raises nothing.
        if( oldItemsCount > 0 )
        {
          RaiseChangedEventsAndUpdateSelectionProperties( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
        }

        return true;
      }

      if( m_listBox.IsAsyncDataSource )
      {
        return true;
      }

      DataSourceWrapper dataSourceWrapper = m_listBox.DataSourceWrapper;
      dataSourceWrapper.GetCurrentDataRangeContext();

      bool selectAll = false;

      // Looks for the first Selection range that runs from start to end. For example, with ranges
      // [Selection start..end, Unselection item 5], selectAll becomes true, but the Unselection
      // range then rules out the fast path below.
      for( int i = 0; i < selectedRangesCount; i++ )
      {
        SelectionRange range = selectedRanges[ i ];
        if( range.SelectFromStart && range.SelectToEnd && ( range.SelectionType == SelectionType.Selection ) )
        {
          selectAll = true;
          break;
        }
      }

      if( selectAll )
      {
        // Fast path: an unbound ListBox with everything selected and nothing unselected gets a
        // copy of Items, and the set is rebuilt from that list.
        if( m_listBox.IsUnbound && !selectedRanges.Any( r => r.SelectionType == SelectionType.Unselection ) )
        {
          m_selectedItems.AddRange( m_listBox.Items.Cast<object>() );
          m_selectedItemsLookup = new HashSet<object>( m_selectedItems );
          RaiseChangedEventsAndUpdateSelectionProperties( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
          return true;
        }

        // Every other case resolves the ranges into items through the lookup, and
        // OnSelectedItemsAsyncResultCompleted stores the result.
        SelectedItemsAsyncResult syncResult = new SelectedItemsAsyncResult( selectedRanges, this.OnSelectedItemsAsyncResultCompleted, null, dataSourceWrapper );
        syncResult.Launch();
        return true;
      }

      SelectedItemsAsyncResult result = new SelectedItemsAsyncResult( selectedRanges, this.OnSelectedItemsAsyncResultCompleted, null, dataSourceWrapper );
      result.Launch();
      return false;
    }

    /// <summary>
    /// Appends the items the lookup found to the list, which UpdateSelectedItems cleared before
    /// launching it. It then rebuilds the set from the list and raises Completed before the Reset.
    /// </summary>
    private void OnSelectedItemsAsyncResultCompleted( IAsyncResult asyncResult )
    {
      if( asyncResult == null )
        throw new ArgumentNullException( "asyncResult" );

      SelectedItemsAsyncResult _asyncResult = asyncResult as SelectedItemsAsyncResult;
      if( _asyncResult == null )
        throw new ArgumentException( "The specified asyncResult must be a SelectedItemAsyncResult.", "asyncResult" );

      m_selectedItems.AddRange( _asyncResult.SelectedItems );
      m_selectedItemsLookup = new HashSet<object>( m_selectedItems );

      this.RaiseCompleted();

      this.RaiseChangedEventsAndUpdateSelectionProperties( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
    }

    private void RaiseCompleted()
    {
      if( this.Completed == null )
        return;

      this.Completed( this, EventArgs.Empty );
    }

    // Raises CollectionChanged and assigns to ListBoxItems their
    // Selected and Selection properties to sync them with SelectedItems.
    private void RaiseChangedEventsAndUpdateSelectionProperties( NotifyCollectionChangedEventArgs args )
    {
      // "Item[]" is the name bindings use for the indexer. Property notifications go out before
      // CollectionChanged, and containers are refreshed last.
      RaisePropertyChanged( "Count" );
      RaisePropertyChanged( "Item[]" );
      RaiseCollectionChanged( args );

      UpdateSelectionPropertiesOnContainers();
    }

    /// <summary>
    /// Does nothing while the ListBox has no panel, so changes made before the panel exists only
    /// update the list.
    /// </summary>
    private void UpdateSelectionPropertiesOnContainers()
    {
      if( m_listBox == null )
      {
        return;
      }

      PanelBase panel = m_listBox.Panel;

      if( panel == null )
      {
        return;
      }

      panel.UpdateSelectionPropertiesOnContainers();
    }

    // Begin: INotifyCollectionChanged Members

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    private void RaiseCollectionChanged( NotifyCollectionChangedEventArgs args )
    {
      if( this.CollectionChanged == null )
      {
        return;
      }
      this.CollectionChanged( this, args );
    }

    // End: INotifyCollectionChanged Members

    // Begin: INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChanged( string propertyName )
    {
      if( this.PropertyChanged == null )
      {
        return;
      }

      // An empty property name in PropertyChangedEventArgs signals that all properties may have
      // changed.
      if( propertyName == null )
      {
        propertyName = string.Empty;
      }

      this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    // End: INotifyPropertyChanged Members

    #region IList Members

    public int Add( object value )
    {
      // Checks run in order: an asynchronous source throws NotSupportedException, single selection
      // mode throws InvalidOperationException, and a null value throws ArgumentNullException.
      if( m_listBox.IsAsyncDataSource )
      {
        throw new NotSupportedException( "SelectedItems is read-only for asynchronous data sources." );
      }

      if( m_listBox.SelectionMode == System.Windows.Controls.SelectionMode.Single )
      {
        throw new InvalidOperationException( "Can only change SelectedItems collection in multiple selection modes. Use SelectedItem in single selection modes." );
      }

      if( value == null )
      {
        throw new ArgumentNullException( "value cannot be null." );
      }

      // Adding an item that is already selected returns its current index instead of throwing as
      // Insert does. For example, adding B to [A, B] returns 1.
      if( m_selectedItemsLookup.Contains( value ) )
      {
        return m_selectedItems.IndexOf( value );
      }

      // Appends at the end, so the index returned is the count before the insert.
      int index = m_selectedItems.Count;
      Insert( index, value );
      return index;
    }

    public void Clear()
    {
      int oldCount = m_selectedItems.Count;

      m_selectedItems.Clear();
      m_selectedItemsLookup.Clear();


      // Clearing SelectedRanges also drops any ranges that were never resolved into list items.
      if( m_listBox.SelectedRanges.Count > 0 )
      {
        m_listBox.SelectedRanges.Clear();
      }

      if( oldCount > 0 )
      {
        RaiseChangedEventsAndUpdateSelectionProperties( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
      }
    }

    public bool Contains( object value )
    {
      if( value == null )
      {
        throw new ArgumentNullException( "value" );
      }

      // Uses the hash set, so this test does not scan the list the way IndexOf does.
      return m_selectedItemsLookup.Contains( value );
    }

    public int IndexOf( object value )
    {
      if( m_listBox.IsAsyncDataSource )
      {
        throw new NotImplementedException( "SelectedItems is read-only for asynchronous data sources." );
      }
      if( value == null )
      {
        throw new ArgumentNullException( "value" );
      }
      return m_selectedItems.IndexOf( value );
    }

    /// <summary>
    /// The index only decides the item's place in this list; the range added covers just the item's
    /// own data path.
    /// </summary>
    public void Insert( int index, object value )
    {
      if( m_listBox.IsAsyncDataSource )
      {
        throw new NotImplementedException( "SelectedItems is read-only for asynchronous data sources." );
      }
      if( ( index < 0 ) || ( index > m_selectedItems.Count ) )
      {
        throw new ArgumentOutOfRangeException( "index is out of range." );
      }
      if( value == null )
      {
        throw new ArgumentNullException( "value cannot be null." );
      }
      if( m_selectedItemsLookup.Contains( value ) )
      {
        throw new InvalidOperationException( "Item is already in SelectedItems." );
      }

      // The deferral is disposed when the block ends, including when the primary-key check below
      // throws.
      using( IDisposable deferUpdateSelection = m_listBox.DeferUpdateSelection() )
      {
        var dataSourceWrapper = m_listBox.DataSourceWrapper;

        // A volatile primary key throws NotSupportedException here, before any range or list
        // change is made.
        if( dataSourceWrapper.IsPrimaryKeyVolatile )
        {
          throw new NotSupportedException( "SelectedItems is read-only for the current data source." );
        }

        var dataPath = dataSourceWrapper.CreateDataPathForObject( value );
        // Builds a range from the item's path to the same path, with both ends included, so
        // exactly that one item is selected.
        var selectionRange = SelectionManager.SelectionRangeHelper( dataSourceWrapper.DataHelper, dataPath, true, dataPath, true, SelectionType.Selection );

        m_listBox.SelectedRanges.Add( selectionRange );
        m_selectedItems.Insert( index, value );
        m_selectedItemsLookup.Add( value );

        RaiseChangedEventsAndUpdateSelectionProperties( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, value, index ) );
      }
    }

    /// <summary>
    /// IsFixedSize and IsReadOnly both report whether the data source is asynchronous, matching the
    /// members that throw in that mode.
    /// </summary>
    public bool IsFixedSize
    {
      get
      {
        return m_listBox.IsAsyncDataSource;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return m_listBox.IsAsyncDataSource;
      }
    }

    public void Remove( object value )
    {
      if( m_listBox.IsAsyncDataSource )
      {
        throw new NotImplementedException( "SelectedItems is read-only for asynchronous data sources." );
      }
      if( value == null )
      {
        throw new ArgumentNullException( "value cannot be null" );
      }

      // An item that is not in the list is ignored without error.
      int index = m_selectedItems.IndexOf( value );
      if( index >= 0 )
      {
        RemoveAt( index );
      }
    }

    public void RemoveAt( int index )
    {
      if( m_listBox.IsAsyncDataSource )
      {
        throw new NotImplementedException( "SelectedItems is read-only for asynchronous datas sources." );
      }

      if( ( index < 0 ) || ( index >= m_selectedItems.Count ) )
      {
        throw new ArgumentOutOfRangeException( "index" );
      }

      // The item leaves the list and the set first, then the selection ranges are adjusted.
      using( IDisposable deferUpdateSelection = m_listBox.DeferUpdateSelection() )
      {
        Object oldValue = m_selectedItems[ index ];
        m_selectedItems.RemoveAt( index );
        m_selectedItemsLookup.Remove( oldValue );

        DataSourceWrapper dataSourceWrapper = m_listBox.DataSourceWrapper;
        if( dataSourceWrapper.IsPrimaryKeyVolatile )
        {
          throw new NotSupportedException( "SelectedItems is read-only for the current data source." );
        }

        IList<SelectionRange> selectedRanges = m_listBox.SelectedRanges;
        DataPath dataPath = dataSourceWrapper.CreateDataPathForObject( oldValue );
        // Finds the range that currently decides the state of the item's path. If that range
        // selects it, a one-item Unselection range is added on top. For example, removing C from a
        // Selection A..F adds Unselection C..C instead of splitting the range.
        SelectionRange selectionRange = SelectionHelper.FindSelectionRangeForPath( dataSourceWrapper.DataHelper, dataPath, selectedRanges );

        // If no range is found, or the range found already unselects the path, no range is added.
        if( ( selectionRange != null ) && ( selectionRange.SelectionType == SelectionType.Selection ) )
        {
          SelectionRange unselectRange = SelectionManager.SelectionRangeHelper( dataSourceWrapper.DataHelper, dataPath, true, dataPath, true, SelectionType.Unselection );
          selectedRanges.Add( unselectRange );
        }

        RaiseChangedEventsAndUpdateSelectionProperties( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, oldValue, index ) );
      }
    }

    public object this[ int index ]
    {
      get
      {
        // Reading an index outside 0..Count-1 returns null instead of throwing.
        return ( ( index < 0 ) || ( index >= m_selectedItems.Count ) )
          ? null
          : m_selectedItems[ index ];
      }
      set
      {
        if( m_listBox.IsAsyncDataSource )
        {
          throw new NotImplementedException( "SelectedItems is read-only for asynchronous data sources." );
        }

        if( ( index < 0 ) || ( index >= m_selectedItems.Count ) )
        {
          throw new ArgumentOutOfRangeException( "index" );
        }

        Object oldValue = m_selectedItems[ index ];

        // The comparison is by reference. A null value removes the old item and inserts nothing in
        // its place.
        if( oldValue != value )
        {
          if( oldValue != null )
          {
            Remove( oldValue );
          }

          if( value != null )
          {
            Insert( index, value );
          }

          RaiseChangedEventsAndUpdateSelectionProperties( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace, value, oldValue, index ) );
        }
      }
    }

    #endregion

    #region ICollection Members

    /// <summary>
    /// Copies in list order, through the list's ICollection implementation.
    /// </summary>
    public void CopyTo( Array array, int index )
    {
      ( (ICollection)m_selectedItems ).CopyTo( array, index );
    }

    public int Count
    {
      get
      {
        return m_selectedItems.Count;
      }
    }

    public bool IsSynchronized
    {
      get
      {
        return ( (ICollection)m_selectedItems ).IsSynchronized;
      }
    }

    public object SyncRoot
    {
      get
      {
        return ( (ICollection)m_selectedItems ).SyncRoot;
      }
    }

    #endregion

    #region IEnumerable Members
    public IEnumerator GetEnumerator()
    {
      // An asynchronous source throws here, because the list is not filled in that mode.
      if( m_listBox.IsAsyncDataSource )
      {
        throw new NotSupportedException( "Use ListBox.[Begin|End]GetSelectedItems." );
      }

      return m_selectedItems.GetEnumerator();
    }
    #endregion

    #region Fields

    /// <summary>
    /// Holds the same items as m_selectedItems for fast membership tests. The bulk-fill paths
    /// replace it with a new set built from the list.
    /// </summary>
    private HashSet<object> m_selectedItemsLookup;
    private List<object> m_selectedItems;
    private ListBox m_listBox;

    #endregion
  }
}
