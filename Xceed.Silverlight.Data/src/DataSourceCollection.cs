/*
 * Wraps any IEnumerable data source so it can be counted, copied and enumerated in the same way,
 * reading through an ICollectionView to its SourceCollection. The constructor works out the
 * element type once from the source's runtime type. If the source raises collection changes, they
 * come in through a weak event manager and are raised again from CollectionChanged with this
 * wrapper as sender. Count and CopyTo both lock on one private sync object.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using Xceed.Silverlight.Data.Utils;

namespace Xceed.Silverlight.Data
{
  // This class is used to properly enumerate items, whatever the type of the data source
  internal class DataSourceCollection : ICollection, INotifyCollectionChanged, ISLWeakEventListener
  {
    internal DataSourceCollection( IEnumerable dataSource )
    {
      if( dataSource == null )
        throw new ArgumentNullException( "dataSource" );

      m_dataSource = dataSource;

      INotifyCollectionChanged dataSourceNotifyCollectionChanged = dataSource as INotifyCollectionChanged;
      // The subscription goes through the weak event manager, so the source holds no direct
      // delegate to this wrapper; ReceiveWeakEvent below passes each change on.
      if (dataSourceNotifyCollectionChanged != null)
      {
        // Reacts to changes
        SLCollectionChangedEventManager.AddListener(dataSourceNotifyCollectionChanged, this);
      }

      // Worked from the runtime type: string[] gives string, List<int> gives int through
      // IEnumerable<int>, and a non-generic ArrayList gives null, which falls back to object.
      m_elementType = GetElementType( dataSource.GetType() );

      // if nothing found, we cannot guarantee the type
      if( m_elementType == null )
        m_elementType = typeof( object );
    }

    public int Count
    {
      get
      {
        lock( ( (ICollection)this ).SyncRoot )
        {
          ICollection collection = this.GetSourceCollection();

          int count = 0;
          // Without an ICollection, Count walks the whole sequence, so its cost grows with the
          // number of items.
          if( collection != null )
          {
            count = collection.Count;
          }
          else
          {
            foreach( object o in this.GetSourceEnumerable() )
            {
              ++count;
            }
          }

          return count;
        }
      }
    }

    internal Type ElementType
    {
      get
      {
        return m_elementType;
      }
    }

    public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

    public IEnumerator GetEnumerator()
    {
      return this.GetSourceEnumerable().GetEnumerator();
    }

    /// <summary>
    /// Returns the source when it is an ICollection; otherwise returns a view's SourceCollection if
    /// that is an ICollection; otherwise returns null.
    /// </summary>
    private ICollection GetSourceCollection()
    {
      ICollection sourceCollection = m_dataSource as ICollection;
      if (sourceCollection == null)
      {
        ICollectionView dataSourceView = m_dataSource as ICollectionView;

        if (dataSourceView != null)
        {
          sourceCollection = dataSourceView.SourceCollection as ICollection;
        }
      }

      return sourceCollection;
    }

    /// <summary>
    /// A view is replaced by its SourceCollection, so items come in the underlying collection's
    /// order, not the view's sort or filter.
    /// </summary>
    private IEnumerable GetSourceEnumerable()
    {
      IEnumerable sourceEnumerable = m_dataSource;

      ICollectionView dataSourceView = sourceEnumerable as ICollectionView;

      if (dataSourceView != null)
      {
        sourceEnumerable = dataSourceView.SourceCollection;
      }

      return sourceEnumerable;
    }

    private static Type GetElementType( Type dataSourceType )
    {
      if( dataSourceType != null )
      {
        if( dataSourceType.IsArray == true )
          return dataSourceType.GetElementType();

        // The first generic IEnumerable<T> interface found decides the element type.
        foreach( Type type in dataSourceType.GetInterfaces() )
        {
          if( type.IsGenericType == true )
          {
            if( type.GetGenericTypeDefinition() == typeof( System.Collections.Generic.IEnumerable<> ) )
              return type.GetGenericArguments()[0];
          }
        }
      }

      return null;
    }

    bool ICollection.IsSynchronized
    {
      get
      {
        return true;
      }
    }

    object ICollection.SyncRoot
    {
      get
      {
        return m_syncRoot;
      }
    }

    void ICollection.CopyTo( Array array, int index )
    {
      if( array == null )
        throw new ArgumentNullException( "array" );

      ICollection self = this;

      lock( self.SyncRoot )
      {
        foreach( object o in self )
        {
          // The caller's array must have room from index onward; SetValue throws once it runs past
          // the end.
          array.SetValue( o, index );
          ++index;
        }
      }
    }

    #region ISLWeakEventListener Members

    bool ISLWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      if (managerType == typeof(SLCollectionChangedEventManager))
      {
        // The cast relies on the collection-changed manager always passing
        // NotifyCollectionChangedEventArgs. Returning true tells the manager the event was
        // handled.
        if (this.CollectionChanged != null)
          this.CollectionChanged(this, (NotifyCollectionChangedEventArgs)e);

        return true;
      }

      return false;
    }

    #endregion

    private Type m_elementType;
    private object m_syncRoot = new object();
    private IEnumerable m_dataSource;
  }
}
