/*
 * Presents a list box's items as a non-generic IList that works in two modes: with no ItemsSource
 * it owns a local observable list, and with one it reads through the list box's data source.
 * Mutators, lookups and CopyTo throw once ItemsSource is set, so only the local list can be
 * edited. Count and the indexer read from the local list or from the list box's enumerator
 * wrapper. Enumeration goes through a CollectionViewSource that is built lazily and cached until
 * UpdateItemsSource drops it. Changes to the local list are forwarded as Count and collection
 * events once the list box is initialized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Browser;
using System.Windows;
using System.Windows.Data;
using Xceed.Silverlight.Data;


namespace Xceed.Silverlight.ListBox
{
    class ItemsWrapper : IList, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Created on first access to UnboundItems and holds the items added while no ItemsSource
        /// is set.
        /// </summary>
        private ObservableCollection<object> m_unboundList;
        private ListBox m_listBox;
        /// <summary>
        /// Built by the CollectionViewSource getter and set back to null by UpdateItemsSource, so
        /// the next access rebuilds it from whatever source is then current.
        /// </summary>
        private CollectionViewSource m_cachedCollectionViewSource;

        public ItemsWrapper( ListBox listBox )
            : base()
        {
            if( listBox == null )
                throw new ArgumentNullException( "listBox" );

            m_listBox = listBox;
        }

        public CollectionViewSource CollectionViewSource
        {
            get
            {
                // This check runs before the cache is read, so even an already built view cannot
                // be reached while the data source is asynchronous.
                if( m_listBox.IsAsyncDataSource )
                    throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use and it is an asynchronous DataSource. Access and modify elements with ItemsControl.ItemsSource instead." );

                if( m_cachedCollectionViewSource == null )
                {
                    m_cachedCollectionViewSource = new CollectionViewSource();

                    // Source, sorts and groups are set inside DeferRefresh, so the view refreshes
                    // once when the block is disposed rather than after each addition.
                    using( m_cachedCollectionViewSource.DeferRefresh() )
                    {
                        if( m_listBox.ItemsSource != null )
                        {
                            var dataSourceWrapper = m_listBox.DataSourceWrapper;

                            if( dataSourceWrapper != null )
                            {
                                var listProviderSourceProvider = dataSourceWrapper.Provider as ListDataSourceProvider;
                                // The view gets the provider's DataSource only when the provider
                                // is a ListDataSourceProvider; for any other provider its Source
                                // stays null.
                                m_cachedCollectionViewSource.Source = ( listProviderSourceProvider != null ) ? listProviderSourceProvider.DataSource : null;

                                // Sort descriptions are copied only in bound mode; a view over the
                                // unbound items gets group descriptions but no sorting.
                                foreach( SortDescription sortDescription in dataSourceWrapper.SortDescriptions )
                                {
                                    m_cachedCollectionViewSource.SortDescriptions.Add( sortDescription );
                                }
                            }
                        }else
                        {
                            m_cachedCollectionViewSource.Source = UnboundItems;
                        }

                        // The group descriptions are copied into the new view, so groups added to
                        // the list box later reach the view only after UpdateItemsSource forces a
                        // rebuild.
                        foreach( GroupDescription groupDescription in m_listBox.GroupDescriptions )
                        {
                            m_cachedCollectionViewSource.GroupDescriptions.Add( groupDescription );
                        }
                    }
                }

                return m_cachedCollectionViewSource;
            }
        }

        public ObservableCollection<object> UnboundItems
        {
            get
            {
                if( m_unboundList == null )
                {
                    m_unboundList = new ObservableCollection<object>();

                    // The handler is attached once, when the list is created, so every later
                    // change to it is forwarded.
                    m_unboundList.CollectionChanged += new NotifyCollectionChangedEventHandler( OnUnboundList_CollectionChanged );
                }

                return m_unboundList;
            }
        }

        //This handler handles changes to the unbound list of items.
        //Changes to the DataSource items are handled by the CollectionViewSource.CollectionChanged event.
        private void OnUnboundList_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            //We don't want to raise these event if the control is not totally loaded.
            if( !m_listBox.IsInitialized )
                return;

            // Count is raised before the collection event, the same order UpdateItemsSource uses.
            this.RaiseNotifyPropertyChanged( "Count" );
            this.RaiseNotifyCollectionChanged( e );
        }

        /// <summary>
        /// Dropping the cache makes the next GetEnumerator build a view over the current source.
        /// The Reset event tells listeners to re-read everything, and unlike the unbound handler it
        /// is not held back until the list box is initialized.
        /// </summary>
        internal void UpdateItemsSource()
        {
            m_cachedCollectionViewSource = null;

            this.RaiseNotifyPropertyChanged( "Count" );
            this.RaiseNotifyCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
        }

        #region IList Members

        /// <summary>
        /// Each mutator and lookup below begins with the same guard, so in bound mode the wrapper
        /// can only be read through the indexer, Count and enumeration.
        /// </summary>
        public int Add( object value )
        {
            if( m_listBox.ItemsSource != null )
                throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use. Access and modify elements with ItemsControl.ItemsSource instead." );

            // The cast reaches the IList.Add overload, which returns the new item's index as this
            // interface requires.
            return ( ( IList )this.UnboundItems ).Add( value );
        }

        public void Clear()
        {
            if( m_listBox.ItemsSource != null )
                throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use. Access and modify elements with ItemsControl.ItemsSource instead." );

            this.UnboundItems.Clear();
        }
        public bool Contains( object value )
        {
            if( m_listBox.ItemsSource != null )
                throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use. Access and modify elements with ItemsControl.ItemsSource instead." );

            return this.UnboundItems.Contains( value );
        }

        public int IndexOf( object value )
        {
            if( m_listBox.ItemsSource != null )
                throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use. Access and modify elements with ItemsControl.ItemsSource instead." );

            return this.UnboundItems.IndexOf( value );
        }

        public void Insert( int index, object value )
        {
            if( m_listBox.ItemsSource != null )
                throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use. Access and modify elements with ItemsControl.ItemsSource instead." );

            this.UnboundItems.Insert( index, value );
        }

        /// <summary>
        /// IsFixedSize and IsReadOnly are true exactly when ItemsSource is set, which matches the
        /// cases where the mutators throw.
        /// </summary>
        public bool IsFixedSize
        {
            get { return ( m_listBox.ItemsSource != null ); }
        }

        public bool IsReadOnly
        {
            get { return ( m_listBox.ItemsSource != null ); }
        }

        public void Remove( object value )
        {
            if( m_listBox.ItemsSource != null )
                throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use. Access and modify elements with ItemsControl.ItemsSource instead." );

            this.UnboundItems.Remove( value );
        }

        public void RemoveAt( int index )
        {
            if( m_listBox.ItemsSource != null )
                throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use. Access and modify elements with ItemsControl.ItemsSource instead." );

            this.UnboundItems.RemoveAt( index );
        }

        public object this[ int index ]
        {
            get
            {
                if( m_listBox.IsAsyncDataSource )
                    throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use and it is an asynchronous DataSource. Access and modify elements with ItemsControl.ItemsSource instead." );

                // In unbound mode the index goes straight to the local list, which throws on an
                // out-of-range index.
                if( m_listBox.ItemsSource == null )
                    return this.UnboundItems[ index ];

                if( m_listBox.IsAsyncDataSource )
                    throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use and it is an asynchronous DataSource. Access and modify elements with ItemsControl.ItemsSource instead." );

                DataPath dataPath = null;
                var enumerator = m_listBox.DataSourceEnumeratorWrapper;
                // The shared enumerator's position is saved so it can be put back after this
                // lookup moves it.
                var originalCurrent = enumerator.Current;

                //Go Home and Move
                enumerator.MoveToHome();

                ICollection<DataPath> dataPathsLocation;
                // For index 3 the enumerator first goes home, then moves 3 places and fetches one
                // item. The first returned data path locates that item.
                if( enumerator.MoveAndFetch( index, 1, out dataPathsLocation ) )
                {
                    dataPath = dataPathsLocation.First();

                    //Restore original position.
                    enumerator.JumpMoveAndFetch( originalCurrent, 0, 1, out dataPathsLocation );
                }

                // LastChild holds the item itself at the end of the path; null means no item was
                // found at that index.
                return ( dataPath != null ) ? dataPath.LastChild.Data : null;
            }
            set
            {
                // Assigning by index works only on the unbound list; bound items must be changed
                // through ItemsSource.
                if( m_listBox.ItemsSource != null )
                    throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use. Access and modify elements with ItemsControl.ItemsSource instead." );

                this.UnboundItems[ index ] = value;
            }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// CopyTo copies only the unbound items and goes through ICollection so that any Array type
        /// can be used as the target.
        /// </summary>
        public void CopyTo( Array array, int index )
        {
            if( m_listBox.ItemsSource != null )
                throw new InvalidOperationException( "Operation is not valid while ItemsSource is in use. Access and modify elements with ItemsControl.ItemsSource instead." );

            ( ( ICollection )this.UnboundItems ).CopyTo( array, index );
        }

        public int Count
        {
            get
            {
                // In bound mode the count comes from the enumerator's ItemCount, not from the view
                // that GetEnumerator uses.
                return ( m_listBox.ItemsSource == null ) ? this.UnboundItems.Count : (Int32)m_listBox.DataSourceEnumeratorWrapper.ItemCount;
            }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            // SyncRoot returns the wrapper itself, and IsSynchronized reports that no locking is
            // done.
            get { return this; }
        }

        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            // Enumeration always goes through the view, so it reflects its sorting and grouping.
            // It also throws for asynchronous sources, because the CollectionViewSource getter
            // does.
            return ( ( IEnumerable )this.CollectionViewSource.View ).GetEnumerator();
        }

        #endregion

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void RaiseNotifyCollectionChanged( NotifyCollectionChangedEventArgs args )
        {
            // A null argument throws even when no handler is attached.
            if( args == null )
                throw new ArgumentNullException( "args" );

            if( this.CollectionChanged != null )
                this.CollectionChanged( this, args );
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaiseNotifyPropertyChanged( string propertyName )
        {
            if( this.PropertyChanged != null )
            {
                // A null name is sent as the empty string, which PropertyChanged listeners take to
                // mean that all properties changed.
                if( propertyName == null )
                    propertyName = string.Empty;

                this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }

        #endregion
    }
}
