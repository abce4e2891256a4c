/*
 * Keeps a read-only, positionally aligned list of wrapper items over a source collection, and
 * follows that source's change notifications so the list stays in step with it. Each wrapper pairs
 * one source object with a synthetic key that holds both its current position (Index) and a
 * sortable identifier (UniqueValue). Add, Remove, Replace and Reset notifications each update the
 * wrapper list under m_syncRoot and then raise matching CollectionChanged events after the lock is
 * released. Keys of removed items are kept through weak references so that UpdatePrimaryKeys can
 * merge them back when it renumbers identifiers. Property changes on source objects are forwarded
 * as ItemChanged events that refer to the wrapper instead of the raw object.
 */
namespace Xceed.Silverlight.Data
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Linq;
  using System.Windows;

  [DebuggerDisplay( "Count = {Count}" )]
  internal sealed class ListDataItemCollection :
    IList<RawDataItem>,
    ICollection,
    INotifyCollectionChanged
  {
    /// <summary>
    /// Guards m_dataSource and the key bookkeeping; the source collection's own SyncRoot is taken
    /// separately, while reading the source.
    /// </summary>
    private readonly object m_syncRoot = new object();
    /// <summary>
    /// The source being wrapped; its CollectionChanged event drives every incremental update.
    /// </summary>
    private readonly DataSourceCollection m_sourceCollection;
    /// <summary>
    /// One wrapper per source object, in source order, so that slot i wraps the i-th source object
    /// once WrapNewUserObject has run.
    /// </summary>
    private readonly List<ListDataItem> m_dataSource;
    /// <summary>
    /// Read-only view used as an identity token: every key and item created here stores it as
    /// Source, which IsCreator and FakePrimaryKey.CompareTo compare by reference.
    /// </summary>
    private readonly ReadOnlyCollection<ListDataItem> m_readOnlyDataSource;
    private Nullable<ListDataItemPrimaryKeyDescription> m_primaryKeyInfo;
    /// <summary>
    /// Weak references to the keys of removed items, so a key no longer held elsewhere can be
    /// collected and is then dropped by UpdatePrimaryKeys.
    /// </summary>
    private IList<WeakReference> m_removedPrimaryKeys = new List<WeakReference>();

    #region Constructors

    internal ListDataItemCollection( DataSourceCollection dataSource )
    {
      if( dataSource == null )
        throw new ArgumentNullException( "dataSource" );

      this.m_sourceCollection = dataSource;
      // Subscribes before the initial wrap; any source change from this point is routed through
      // OnSourceCollectionChanged.
      this.m_sourceCollection.CollectionChanged += this.OnSourceCollectionChanged;
      this.m_dataSource = new List<ListDataItem>( this.m_sourceCollection.Count );
      this.m_readOnlyDataSource
        = new ReadOnlyCollection<ListDataItem>( this.m_dataSource );

      // The list is empty here, so this fills it with one wrapper per source object; the added
      // pairs it returns are ignored because no listener can exist yet.
      this.WrapNewUserObject();
      // Gives the initial keys UniqueValue 0..n-1 in source order.
      this.UpdatePrimaryKeys();
    }

    #endregion

    #region Public Properties

    public int Count
    {
      get
      {
        lock( this.m_syncRoot )
        {
          return this.m_dataSource.Count;
        }
      }
    }

    /// <summary>
    /// Positional read of a wrapper; the setter always throws because the collection is read-only.
    /// </summary>
    public RawDataItem this[ int index ]
    {
      get
      {
        lock( this.m_syncRoot )
        {
          if( ( index < 0 ) || ( index >= this.m_dataSource.Count ) )
            throw new ArgumentOutOfRangeException( "index", "index must be greater than or equal to zero and less" +
                " than the count of items in the data source." );

          return this.m_dataSource[ index ];
        }
      }
      set
      {
        throw new InvalidOperationException( "An attempt was made to add/insert an element into a read-only collection." );
      }
    }

    public object SyncRoot
    {
      get
      {
        return this.m_syncRoot;
      }
    }

    #endregion

    #region Internal Properties

    internal Type ElementType
    {
      get
      {
        return this.m_sourceCollection.ElementType;
      }
    }

    /// <summary>
    /// Lazily creates a sort description on the reserved PrimaryKeyName property, ascending.
    /// ListDataItem.FindDataMemberValue answers that name with the item's FakePrimaryKey, whose
    /// CompareTo orders by UniqueValue.
    /// </summary>
    internal ListDataItemPrimaryKeyDescription PrimaryKeyInfo
    {
      get
      {
        lock( this.m_syncRoot )
        {
          if( this.m_primaryKeyInfo == null )
          {
            SortDescription sortDesc = new SortDescription( ListDataItem.PrimaryKeyName,
              System.ComponentModel.ListSortDirection.Ascending );

            this.m_primaryKeyInfo
              = new ListDataItemPrimaryKeyDescription( sortDesc, typeof( FakePrimaryKey ) );
          }

          return this.m_primaryKeyInfo.Value;
        }
      }
    }

    #endregion

    #region Events

    #region CollectionChanged

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    private void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
    {
      NotifyCollectionChangedEventHandler handler = this.CollectionChanged;
      if( handler != null )
        handler( this, e );
    }

    #endregion

    #region ItemChanged

    public event EventHandler<ItemChangedEventArgs> ItemChanged;

    private void OnItemChanged( ItemChangedEventArgs e )
    {
      EventHandler<ItemChangedEventArgs> handler = this.ItemChanged;
      if( handler != null )
        handler( this, e );
    }

    #endregion

    #endregion

    #region IList<RawDataItem> Members

    /// <summary>
    /// Reads the position stored in the item's key instead of scanning the list. Items from another
    /// collection, and items that are not ListDataItem, give -1. A removed item also gives -1,
    /// because Delete resets its key's Index.
    /// </summary>
    public int IndexOf( RawDataItem dataItem )
    {
      ListDataItem listDataItem = dataItem as ListDataItem;
      if( !this.IsCreator( listDataItem ) )
        return -1;

      lock( this.m_syncRoot )
      {
        return listDataItem.PrimaryKey.Index;
      }
    }

    void IList<RawDataItem>.Insert( int index, RawDataItem item )
    {
      throw new NotSupportedException( "Cannot insert an element into a read-only collection." );
    }

    void IList<RawDataItem>.RemoveAt( int index )
    {
      throw new NotSupportedException( "Cannot remove an element from a read-only collection." );
    }

    #endregion

    #region ICollection<RawDataItem> Members

    bool ICollection<RawDataItem>.IsReadOnly
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// List.Contains relies on ListDataItem.Equals, which compares the primary key objects.
    /// </summary>
    bool ICollection<RawDataItem>.Contains( RawDataItem item )
    {
      ListDataItem listDataItem = item as ListDataItem;
      if( listDataItem == null )
        return false;

      lock( this.m_syncRoot )
      {
        return this.m_dataSource.Contains( listDataItem );
      }
    }

    /// <summary>
    /// Takes a snapshot under the lock and copies outside it, so the lock is not held during the
    /// array copy.
    /// </summary>
    void ICollection<RawDataItem>.CopyTo( RawDataItem[] array, int arrayIndex )
    {
      RawDataItem[] items;

      lock( this.m_syncRoot )
      {
        items = this.m_dataSource.ToArray();
      }

      Array.Copy( items, 0, array, arrayIndex, items.Length );
    }

    void ICollection<RawDataItem>.Clear()
    {
      throw new NotSupportedException( "Cannot clear a read-only collection." );
    }

    void ICollection<RawDataItem>.Add( RawDataItem item )
    {
      throw new NotSupportedException( "Cannot add an element to a read-only collection." );
    }

    bool ICollection<RawDataItem>.Remove( RawDataItem item )
    {
      throw new NotSupportedException( "Cannot remove an element from a read-only collection." );
    }

    #endregion

    #region ICollection Members

    /// <summary>
    /// Reports true because access to the list goes through m_syncRoot, which SyncRoot exposes.
    /// </summary>
    bool ICollection.IsSynchronized
    {
      get
      {
        return true;
      }
    }

    void ICollection.CopyTo( Array array, int index )
    {
      RawDataItem[] items;

      lock( this.m_syncRoot )
      {
        items = this.m_dataSource.ToArray();
      }

      Array.Copy( items, 0, array, index, items.Length );
    }

    #endregion

    #region IEnumerable<RawDataItem> Members

    public IEnumerator<RawDataItem> GetEnumerator()
    {
      lock( this.m_syncRoot )
      {
        return this.m_dataSource.Cast<RawDataItem>().GetEnumerator();
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      lock( this.m_syncRoot )
      {
        return this.m_dataSource.GetEnumerator();
      }
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Reconciles with the source and then raises one Reset event, instead of the individual Add
    /// and Remove events that Synchronize raises.
    /// </summary>
    internal void Reset()
    {
      IEnumerable<KeyValuePair<int, ListDataItem>> itemsAdded;
      IEnumerable<KeyValuePair<int, ListDataItem>> itemsRemoved;

      lock( this.m_syncRoot )
      {
        this.SynchronizeWithDataSource( out itemsAdded, out itemsRemoved );
      }

      NotifyCollectionChangedEventArgs notify = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset );
      this.OnCollectionChanged( notify );
    }

    /// <summary>
    /// Reconciles with the source, then raises every Remove event before every Add event; each
    /// event carries the item's index (its old position for removals, its new position for
    /// additions).
    /// </summary>
    internal void Synchronize()
    {
      IEnumerable<KeyValuePair<int, ListDataItem>> itemsAdded;
      IEnumerable<KeyValuePair<int, ListDataItem>> itemsRemoved;

      lock( this.m_syncRoot )
      {
        this.SynchronizeWithDataSource( out itemsAdded, out itemsRemoved );
      }

      foreach( KeyValuePair<int, ListDataItem> toRemove in itemsRemoved )
      {
        NotifyCollectionChangedEventArgs notify = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, toRemove.Value, toRemove.Key );
        this.OnCollectionChanged( notify );
      }

      foreach( KeyValuePair<int, ListDataItem> toAdd in itemsAdded )
      {
        NotifyCollectionChangedEventArgs notify = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add,
          toAdd.Value, toAdd.Key );

        this.OnCollectionChanged( notify );
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// True only for a non-null item whose Source is this collection's read-only view, that is, an
    /// item this instance created.
    /// </summary>
    private bool IsCreator( ListDataItem dataItem )
    {
      return ( ( dataItem != null ) && Object.ReferenceEquals( dataItem.Source, this.m_readOnlyDataSource ) );
    }

    /// <summary>
    /// Wraps every source object that has a null slot, and refreshes Index on wrappers that already
    /// exist. The method assumes m_dataSource has at least one slot per source object, aligned with
    /// the source order; callers make room by inserting or setting nulls first. It returns the
    /// (index, wrapper) pairs it created, in ascending index order.
    /// </summary>
    private IList<KeyValuePair<int, ListDataItem>> WrapNewUserObject()
    {
      ICollection sourceCollection = this.m_sourceCollection;

      lock( sourceCollection.SyncRoot )
      {
        // An empty list is taken as a first fill, so it is sized to the source with null slots
        // that the loop then wraps.
        if( this.m_dataSource.Count <= 0 )
        {
          // Create a list filled with nulls of the same size.
          for( int i = sourceCollection.Count; i > 0; --i )
          {
            this.m_dataSource.Add( null );
          }
        }

        List<KeyValuePair<int, ListDataItem>> addedItems = new List<KeyValuePair<int, ListDataItem>>();

        int index = 0;
        foreach( object item in sourceCollection )
        {
          ListDataItem previous = this.m_dataSource[ index ];

          if( previous == null )
          {
            // New keys keep UniqueValue at NewKey until UpdatePrimaryKeys assigns them a real
            // value.
            FakePrimaryKey key = new FakePrimaryKey( this.m_readOnlyDataSource );
            key.Index = index;
            ListDataItem newItem = new ListDataItem( this.m_readOnlyDataSource, key, item );
            this.m_dataSource[ index ] = newItem;
            addedItems.Add( new KeyValuePair<int, ListDataItem>( index, newItem ) );
            // Subscribes to PropertyChanged only for newly wrapped objects; objects that are
            // already wrapped are subscribed already.
            this.RegisterItem( item );
          }
          else
          {
            // Existing wrappers may have shifted because of insertions or removals before them, so
            // their position is rewritten.
            previous.PrimaryKey.Index = index;
          }
          ++index;
        }

        return addedItems;
      }
    }

    /// <summary>
    /// Renumbers UniqueValue from 0 upward by merging two sequences: the current keys, in list
    /// order, and the removed keys that are still alive, sorted by their old UniqueValue. A removed
    /// key gets its turn once the running value reaches its old value plus deletedCount. Example:
    /// current A(0), C(2) and removed B(1) give A=0, B=1, C=2, so existing values are kept. A new
    /// key taken ahead of a removed key adds one to deletedCount, which pushes that removed key one
    /// step later.
    /// </summary>
    private void UpdatePrimaryKeys()
    {
      if( this.m_dataSource.Count <= 0 )
        return;

      // Get rid of the list of references to the keys removed and reordered the
      // remainings.
      this.m_removedPrimaryKeys
        = this.m_removedPrimaryKeys.OrderBy( ( item ) => item.Target as FakePrimaryKey, new FakePrimaryKeyComparer() ).ToList();
      // The comparer sorts collected targets (null) last, so trimming from the end stops at the
      // first live reference and drops the collected ones.
      for( int i = this.m_removedPrimaryKeys.Count - 1; i >= 0; --i )
      {
        if( this.m_removedPrimaryKeys[ i ].IsAlive )
          break;

        this.m_removedPrimaryKeys.RemoveAt( i );
      }

      // "srcIndex" is the index in "this.m_dataSource" of the next identifier to be
      // considered.
      int srcIndex = 0;

      // "value" holds the identifier that will be used for the next identifier that
      // will be returned.
      int value = 0;

      // "deletedCount" is the number of new identifiers in the collection of
      // removed identifiers that are being merged with the collection of current
      // identifiers. It is used to correctly identify new identifiers.
      int deletedCount = 0;

      // "killedKeys" is an enumerator for the list of removed identifiers.
      IEnumerator<WeakReference> killedKeys = this.m_removedPrimaryKeys.GetEnumerator();

      // "deletedKey" is the current identifier in the list of removed identifiers.
      FakePrimaryKey deletedKey = null;

      // Enter the merge loop.
      for( ; ; )
      {
        FakePrimaryKey key = null;

        // Moves to the next removed key whose target is still alive; the enumerator is set to null
        // once it is exhausted, which ends further lookups.
        while( ( killedKeys != null ) && ( deletedKey == null ) )
        {
          // Skip over weakrefs to the objects that have been already collected
          if( !killedKeys.MoveNext() )
          {
            killedKeys = null;
            break;
          }

          deletedKey = killedKeys.Current.Target as FakePrimaryKey;
        }

        // The merge ends when both sequences are used up.
        if( ( deletedKey == null ) && ( srcIndex >= this.m_dataSource.Count ) )
          break;

        if( deletedKey == null )
        {
          key = this.m_dataSource[ srcIndex ].PrimaryKey;
          ++srcIndex;
        }
        else if( srcIndex >= this.m_dataSource.Count )
        {
          key = deletedKey;
          deletedKey = null;
        }
        else
        {
          // Worked case: with value 1 and a removed key whose UniqueValue is 1 and deletedCount 0,
          // the removed key is taken and keeps 1.
          if( value >= deletedKey.UniqueValue + deletedCount )
          {
            key = deletedKey;
            deletedKey = null;
          }
          else
          {
            key = this.m_dataSource[ srcIndex ].PrimaryKey;
            ++srcIndex;
          }

          // Counts keys that were still at NewKey; these need a slot without having had a value
          // before.
          if( key.IsNew )
            deletedCount++;
        }
        key.UniqueValue = value++;
      }
    }

    /// <summary>
    /// Rebuilds m_dataSource to match the source's current order. Each source object reuses the
    /// first remaining wrapper whose Data is the same reference; objects with no wrapper get a null
    /// slot. The callers hold m_syncRoot around this call.
    /// </summary>
    private void SynchronizeWithDataSource(
      out IEnumerable<KeyValuePair<int, ListDataItem>> itemsAdded,
      out IEnumerable<KeyValuePair<int, ListDataItem>> itemsRemoved )
    {
      ICollection sourceCollection = this.m_sourceCollection;
      lock( sourceCollection.SyncRoot )
      {
        List<ListDataItem> listDataToPreserve = new List<ListDataItem>( this.m_dataSource.Count );
        foreach( object item in sourceCollection )
        {
          ListDataItem foundItem = null;

          // Iterate forward to make to favor items previously added.
          int listCount = this.m_dataSource.Count;
          for( int i = 0; i < listCount; i++ )
          {
            // Data is compared with == on object, which is reference equality. A found wrapper is
            // removed from the search, so a duplicate object in the source matches a second,
            // distinct wrapper.
            if( this.m_dataSource[ i ].Data == item )
            {
              foundItem = this.m_dataSource[ i ];
              listDataToPreserve.Add( foundItem );
              this.m_dataSource.RemoveAt( i );
              break;
            }
          }

          if( foundItem == null )
            listDataToPreserve.Add( null );
        }

        // There is still items in the DataSource => Compute Removed items.
        itemsRemoved = ( from dataItem in this.m_dataSource
                         select new KeyValuePair<int, ListDataItem>( dataItem.PrimaryKey.Index, dataItem ) ).ToList();

        this.m_dataSource.Clear();
        this.m_dataSource.AddRange( listDataToPreserve );
        listDataToPreserve.Clear();
      }

      // Each removed item is recorded for the key merge, marked deleted (its Index becomes -1) and
      // unsubscribed from its data object.
      foreach( KeyValuePair<int, ListDataItem> item in itemsRemoved )
      {
        ListDataItem toDelete = item.Value;
        this.m_removedPrimaryKeys.Add( new WeakReference( toDelete.PrimaryKey ) );
        toDelete.Delete();
        this.UnregisterItem( toDelete.Data );
      }

      // Fills the null slots and rewrites Index on wrappers that were reused.
      itemsAdded = this.WrapNewUserObject();

      this.UpdatePrimaryKeys();
    }

    /// <summary>
    /// Rewrites only the positional Index; UniqueValue is left unchanged.
    /// </summary>
    private void UpdateIndexes()
    {
      if( this.m_dataSource.Count <= 0 )
        return;

      for( int i = 0; i < this.m_dataSource.Count; i++ )
      {
        this.m_dataSource[ i ].PrimaryKey.Index = i;
      }
    }

    /// <summary>
    /// Finds the first wrapper whose Data is the same reference as dataObject.
    /// </summary>
    private bool TryGetItem( object dataObject, out ListDataItem dataItem )
    {
      dataItem = this.m_dataSource.FirstOrDefault( ( item ) => item.Data == dataObject );
      return ( dataItem != null );
    }

    #region Hooking and unhooking the collection changed on each item

    /// <summary>
    /// Only data objects that implement INotifyPropertyChanged are observed; other objects are
    /// ignored silently.
    /// </summary>
    private void RegisterItem( object item )
    {
      INotifyPropertyChanged listener = item as INotifyPropertyChanged;
      if( listener == null )
        return;

      listener.PropertyChanged += this.OnDataObjectPropertyChanged;
    }

    private void UnregisterItem( object item )
    {
      INotifyPropertyChanged listener = item as INotifyPropertyChanged;
      if( listener == null )
        return;

      listener.PropertyChanged -= this.OnDataObjectPropertyChanged;
    }

    #endregion

    #region Managing collection changed

    /// <summary>
    /// Inserts one null placeholder per new item at NewStartingIndex, then lets WrapNewUserObject
    /// fill them and shift the indexes after them. Example: the source goes from [a, b] to [a, x,
    /// b], giving [A, null, B], then X at index 1 and B at index 2.
    /// </summary>
    private void ManageItemsAdded( NotifyCollectionChangedEventArgs e )
    {
      if( ( e.Action != NotifyCollectionChangedAction.Add ) || ( e.NewItems.Count <= 0 ) )
        return;

      int index = e.NewStartingIndex;
      int count = e.NewItems.Count;

      IList<KeyValuePair<int, ListDataItem>> addedItems;
      bool notify;
      lock( this.m_syncRoot )
      {
        for( ; count > 0; --count )
        {
          this.m_dataSource.Insert( index, null );
        }

        addedItems = this.WrapNewUserObject();
        // Keys are renumbered only when something was actually wrapped.
        notify = addedItems.Any();
        if( notify )
        {
          this.UpdatePrimaryKeys();
        }
      }

      // Events are raised outside the lock, one Add per wrapped item.
      if( notify )
      {
        foreach( KeyValuePair<int, ListDataItem> toAdd in addedItems )
        {
          NotifyCollectionChangedEventArgs notifyEvent = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add,
            toAdd.Value, toAdd.Key );
          this.OnCollectionChanged( notifyEvent );
        }
      }
    }

    /// <summary>
    /// Removes the range one item at a time at the same index, since each RemoveAt shifts the next
    /// item into that index. Removing two items at 3 therefore reports both at index 3, which
    /// matches the state after each earlier removal.
    /// </summary>
    private void ManageItemsRemoved( NotifyCollectionChangedEventArgs e )
    {
      if( ( e.Action != NotifyCollectionChangedAction.Remove ) || ( e.OldItems.Count <= 0 ) )
        return;

      int index = e.OldStartingIndex;
      int count = e.OldItems.Count;

      IList<KeyValuePair<int, ListDataItem>> removedItems = new List<KeyValuePair<int, ListDataItem>>();

      bool notify;
      lock( this.m_syncRoot )
      {
        for( ; count > 0; --count )
        {
          // The removed key goes to m_removedPrimaryKeys, so a later UpdatePrimaryKeys can still
          // merge it.
          ListDataItem toRemove = this.m_dataSource[ index ];

          // Mark as deleted and add to removed list.
          this.m_removedPrimaryKeys.Add( new WeakReference( toRemove.PrimaryKey ) );
          toRemove.Delete();
          this.UnregisterItem( toRemove.Data );

          // Update collections.
          removedItems.Add( new KeyValuePair<int, ListDataItem>( index, toRemove ) );
          this.m_dataSource.RemoveAt( index );
        }
        // Only positions are refreshed here. UniqueValue values of the remaining keys stay as they
        // were until the next UpdatePrimaryKeys.
        notify = removedItems.Any();
        if( notify )
        {
          this.UpdateIndexes();
        }
      }

      if( notify )
      {
        foreach( KeyValuePair<int, ListDataItem> toRemove in removedItems )
        {
          NotifyCollectionChangedEventArgs notifyEvent = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove,
            toRemove.Value, toRemove.Key );
          this.OnCollectionChanged( notifyEvent );
        }
      }
    }

    /// <summary>
    /// Clears the replaced range to null slots so that WrapNewUserObject wraps the new objects in
    /// them. The new wrappers come back in ascending index order, the same order as replacedItems,
    /// which lets Zip pair each new wrapper with the old one at the same slot.
    /// </summary>
    private void ManageItemsReplaced( NotifyCollectionChangedEventArgs e )
    {
      if( e.Action != NotifyCollectionChangedAction.Replace )
        return;

      IList<ListDataItem> replacedItems = new List<ListDataItem>( e.OldItems.Count );
      IList<KeyValuePair<int, ListDataItem>> replacements;

      // OnSourceCollectionChanged calls this only when the new and old item counts are equal, so
      // the range from NewStartingIndex covers exactly the replaced slots.
      int index = e.NewStartingIndex;
      int lastIndex = index + e.NewItems.Count;

      lock( this.m_syncRoot )
      {
        for( ; index < lastIndex; ++index )
        {
          ListDataItem oldListDataItem = this.m_dataSource[ index ];

          // Update Collections
          replacedItems.Add( oldListDataItem );

          // Mark the item as deleted.
          this.UnregisterItem( oldListDataItem.Data );
          oldListDataItem.Delete();
          this.m_removedPrimaryKeys.Add( new WeakReference( oldListDataItem.PrimaryKey ) );

          // Set a null value to force the wrapping of the new user object.
          this.m_dataSource[ index ] = null;
        }

        replacements = this.WrapNewUserObject();
        if( replacements.Any() )
        {
          this.UpdatePrimaryKeys();
        }
      }

      foreach( Tuple<int, ListDataItem, ListDataItem> notifyEventInfo in replacements
        .Zip( replacedItems, ( x, y ) => new Tuple<int, ListDataItem, ListDataItem>( x.Key, x.Value, y ) ) )
      {
        // The Replace event carries the new wrapper, then the old wrapper, then the index.
        NotifyCollectionChangedEventArgs notifyEvent = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace,
          notifyEventInfo.Item2, notifyEventInfo.Item3, notifyEventInfo.Item1 );
        this.OnCollectionChanged( notifyEvent );
      }
    }

    /// <summary>
    /// Re-targets a property change from the raw data object to its wrapper. The lock covers only
    /// the lookup; the event is raised outside it. Changes on objects without a wrapper are
    /// dropped.
    /// </summary>
    private void ManageItemChanged( ItemChangedDescription itemChanged )
    {
      if( itemChanged == null )
        return;

      ListDataItem foundItem;
      lock( this.m_syncRoot )
      {
        if( !this.TryGetItem( itemChanged.Item, out foundItem ) )
          return;
      }

      if( foundItem == null )
        return;

      ItemChangedDescription newItemChanged = itemChanged.CreateWithNewItem( foundItem );
      ItemChangedEventArgs e = new ItemChangedEventArgs( new ItemChangedDescription[] { newItemChanged } );
      this.OnItemChanged( e );
    }

    private void ManageItemsReset( NotifyCollectionChangedEventArgs e )
    {
      if( e.Action != NotifyCollectionChangedAction.Reset )
        return;

      this.Reset();
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Dispatches on the action. Add and Remove events with no items are ignored, as are Replace
    /// events whose old and new counts differ. Any other action value throws.
    /// </summary>
    private void OnSourceCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      if( e.Action == NotifyCollectionChangedAction.Add )
      {
        if( e.NewItems.Count > 0 )
          this.ManageItemsAdded( e );
      }
      else if( e.Action == NotifyCollectionChangedAction.Remove )
      {
        if( e.OldItems.Count > 0 )
          this.ManageItemsRemoved( e );
      }
      else if( e.Action == NotifyCollectionChangedAction.Replace )
      {
        if( ( e.NewItems.Count > 0 ) && ( e.NewItems.Count == e.OldItems.Count ) )
          this.ManageItemsReplaced( e );
      }
      else if( e.Action == NotifyCollectionChangedAction.Reset )
      {
        this.ManageItemsReset( e );
      }
      else
      {
        throw new InvalidOperationException( "The received collection-changed action is not supported." );
      }
    }

    /// <summary>
    /// The sender is the data object itself; ManageItemChanged maps it back to its wrapper.
    /// </summary>
    private void OnDataObjectPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      this.ManageItemChanged( new ItemChangedDescription( sender, e.PropertyName ) );
    }

    #endregion

    #endregion

    #region ListDataItemCollection.FakePrimaryKey [Inner Class]

    /// <devdoc>
    /// <para>This class sounds weird but that is one of the way we found to identify our
    /// collection with multiple source types.</para>
    /// <para>Data can have multiple IDs columns or none, so we decided to introduce a
    /// primary key that can supports every cases.</para>
    /// <para>Our key will be used internally to optain ordering or unordering functionalities
    /// among our collection (new element will not be sorted against existing one)
    /// Furthermore, it is used to track the items in case of synchronization which is why we
    /// need to track an associated index.</para>
    /// <para>The most of the time, we will use "UniqueValue" as it fit perfectly
    /// with an index in a DataGrid, it is unique, is not mutable, and can be used to sort.</para>
    /// </devdoc>
    [DebuggerDisplay( "UniqueValue = {UniqueValue}, Index = {Index}" )]
    private class FakePrimaryKey : IComparable<FakePrimaryKey>, IComparable
    {
      /// <summary>
      /// The smallest int, so keys that have no value yet sort before every assigned key.
      /// </summary>
      internal const int NewKey = int.MinValue; // The less the value, the more ordered
      /// <summary>
      /// Index given after Delete; through IndexOf it shows up as -1.
      /// </summary>
      private const int InvalidIndex = -1;

      #region Constructors

      internal FakePrimaryKey( ReadOnlyCollection<ListDataItem> dataList )
      {
        if( dataList == null )
          throw new ArgumentNullException( "dataList" );

        this.UniqueValue = NewKey;
        this.Index = InvalidIndex;
        this.Source = dataList;
      }

      #endregion

      #region Internal Properties

      /// <summary>
      /// Sortable identifier assigned by UpdatePrimaryKeys; NewKey until the first assignment.
      /// </summary>
      internal int UniqueValue
      {
        get;
        set;
      }

      /// <summary>
      /// Current position in m_dataSource, kept up to date by WrapNewUserObject and UpdateIndexes.
      /// </summary>
      internal int Index
      {
        get;
        set;
      }

      internal IList<ListDataItem> Source
      {
        get;
        private set;
      }

      internal bool IsNew
      {
        get
        {
          return ( this.UniqueValue == NewKey );
        }
      }

      internal bool IsDeleted
      {
        get;
        private set;
      }

      #endregion

      #region IComparable<FakePrimaryKey> Members

      /// <summary>
      /// Only keys from the same collection can be compared; a null key or a key from another
      /// collection throws.
      /// </summary>
      public int CompareTo( FakePrimaryKey key )
      {
        if( ( key == null ) || ( Object.ReferenceEquals( key.Source, this.Source ) == false ) )
          throw new DataInternalException( "Cannot compare keys from different sources." );

        return this.UniqueValue.CompareTo( key.UniqueValue );
      }

      #endregion

      #region IComparable Members

      public int CompareTo( object key )
      {
        return ( this.CompareTo( key as FakePrimaryKey ) );
      }

      #endregion

      #region Internal Methods

      internal void Delete()
      {
        this.IsDeleted = true;
        this.Index = InvalidIndex;
      }

      #endregion
    }

    #endregion

    #region ListDataItemCollection.FakePrimaryKeyComparer [Inner Class]

    /// <summary>
    /// Orders keys by UniqueValue and places null after every non-null key; UpdatePrimaryKeys uses
    /// this to group collected weak references at the end.
    /// </summary>
    private class FakePrimaryKeyComparer :
      IComparer<FakePrimaryKey>
    {
      internal FakePrimaryKeyComparer()
      {
      }

      int IComparer<FakePrimaryKey>.Compare( FakePrimaryKey x, FakePrimaryKey y )
      {
        if( ( x == null ) && ( y == null ) )
          return 0;
        else
        {
          if( x == null )
            return 1;

          if( y == null )
            return -1;
        }

        return x.CompareTo( y );
      }

    }

    #endregion

    #region ListDataItemCollection.ListDataItem [Inner Class]

    [DebuggerDisplay( "Data = {Data}" )]
    private class ListDataItem : RawDataItem
    {
      /// <summary>
      /// Reserved member name. FindDataMemberValue answers it with the key itself, which makes the
      /// key sortable like a data column.
      /// </summary>
      internal const string PrimaryKeyName = @"#@@_PRIMARY_KEY_@@#";

      internal ListDataItem( ReadOnlyCollection<ListDataItem> dataList, FakePrimaryKey key, object dataObject )
        : base( dataObject )
      {
        if( dataList == null )
          throw new ArgumentNullException( "dataList" );
        if( key == null )
          throw new ArgumentNullException( "key" );

        this.PrimaryKey = key;
        this.Source = dataList;
      }

      internal FakePrimaryKey PrimaryKey
      {
        get;
        private set;
      }

      internal IList<ListDataItem> Source
      {
        get;
        private set;
      }

      /// <summary>
      /// Hash and equality depend on the key instance, so two wrappers are equal only when they
      /// share the same key object.
      /// </summary>
      public override int GetHashCode()
      {
        // The Primary Key cannot be null
        return this.PrimaryKey.GetHashCode();
      }

      public override bool Equals( object obj )
      {
        // obj is null.
        if( Object.ReferenceEquals( obj, null ) )
          return false;

        // obj is a reference to this instance.
        if( Object.ReferenceEquals( obj, this ) )
          return true;

        ListDataItem objAsListDataItem = obj as ListDataItem;
        // obj is not null but not of type "ListDataItem".
        if( Object.ReferenceEquals( objAsListDataItem, null ) )
          return false;

        return ( Object.Equals( objAsListDataItem.PrimaryKey, this.PrimaryKey ) );
      }

      protected override bool FindDataMemberValue( string propertyName, out object value )
      {
        if( propertyName == ListDataItem.PrimaryKeyName )
        {
          value = this.PrimaryKey;
          return true;
        }

        return base.FindDataMemberValue( propertyName, out value );
      }

      /// <summary>
      /// Marks both the item and its key as deleted; resetting the key's Index is what makes
      /// IndexOf return -1 for this item.
      /// </summary>
      internal override void Delete()
      {
        base.Delete();
        this.PrimaryKey.Delete();
      }
    }

    #endregion

  }
}
