/*
 * Keeps an ordered list of field-name strings in an ObservableCollection and reports its changes
 * to subscribers. Add and Insert refuse null, empty, whitespace-only and already present values by
 * throwing ArgumentException. The non-generic IList members convert their argument with "as
 * string" and pass it to the typed members, so a non-string value arrives as null.
 * CollectionChanged subscriptions are attached directly to the inner collection. SearchTextBox
 * listens to those changes and copies the names into a string array.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Silverlight.Data;
using Xceed.Silverlight.Utils.ItemsSource;
using Xceed.Silverlight.Compatibility;
using Xceed.Utils.Licensing;
using Xceed.Silverlight;
using Xceed.Silverlight.Utils;

namespace Xceed.Silverlight.Controls
{
  public class FieldNameList : IList, INotifyCollectionChanged
  {
    #region CTOR

    #endregion

    #region Public Methods

    #region IList interface

    public bool IsFixedSize
    {
      get
      {
        return false;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The getter and setter index the inner collection directly, so an index outside 0..Count-1
    /// throws ArgumentOutOfRangeException, except in the design-mode case below.
    /// </summary>
    public string this[ int index ]
    {
      get
      {
        return m_values[index];
      }
      set
      {
        // In design mode, setting index == Count appends through Add, with its checks, instead of
        // failing as out of range.
        if( Xceed.Utils.Licensing.DesignerProperties.GetIsInDesignMode() && index == this.Count )
        {
          Add( value );
          return;
        }

        // Stores the value as given, without the emptiness or duplicate checks that Add and Insert
        // apply.
        m_values[index] = value;
      }
    }

    #endregion IList interface

    #region ICollection interface

    public int Count
    {
      get
      {
        return m_values.Count;
      }
    }

    public object SyncRoot
    {
      get
      {
        // Locks on the list itself.
        return this;
      }
    }

    public bool IsSynchronized
    {
      get
      {
        return false;
      }
    }

    #endregion ICollection interface

    public int Add( string value )
    {
      // Both checks together reject "", null and blank text such as "   ".
      if( string.IsNullOrEmpty( value ) || Compatibility.StringHelper.IsNullOrWhiteSpace( value ) )
        throw new ArgumentException( "Value must be a string and must not be null or empty.", "value" );

      // Contains uses the default string equality, which is ordinal and case-sensitive, so "Name"
      // and "name" can both be added.
      if( Contains( value ) )
        throw new ArgumentException( "Value is already present in the list." );

      // The IList cast is needed because ObservableCollection.Add returns void, while IList.Add
      // returns the new item's index.
      return ( ( IList )m_values ).Add( value );
    }

    public void Clear()
    {
      m_values.Clear();
    }

    public bool Contains( string value )
    {
      return m_values.Contains( value );
    }

    public int IndexOf( string value )
    {
      return m_values.IndexOf( value );
    }

    public void Insert( int index, string value )
    {
      if( string.IsNullOrEmpty( value ) || Compatibility.StringHelper.IsNullOrWhiteSpace( value ) )
        throw new ArgumentException( "Value must be a string and must not be null or empty.", "value" );

      if( Contains( value ) )
        throw new ArgumentException( "Value is already present in the list." );

      m_values.Insert( index, value );
    }

    public void Remove( string value )
    {
      if( string.IsNullOrEmpty( value ) || Compatibility.StringHelper.IsNullOrWhiteSpace( value ) )
        throw new ArgumentException( "Value must be a string and must not be null or empty.", "value" );

      // A value that is not in the list is ignored, with no exception.
      m_values.Remove( value );
    }

    public void RemoveAt( int index )
    {
      m_values.RemoveAt( index );
    }

    public IEnumerator GetEnumerator()
    {
      return m_values.GetEnumerator();
    }

    /// <summary>
    /// Goes through ICollection so that the target can be any Array; SearchTextBox copies into a
    /// string[] sized to Count.
    /// </summary>
    public void CopyTo( Array array, int index )
    {
      ( ( ICollection )m_values ).CopyTo( array, index );
    }

    #endregion Public Methods

    #region Public Events

    ///<summary>
    /// Event raised when Values has changed
    ///</summary>
    public event NotifyCollectionChangedEventHandler CollectionChanged
    {
      add
      {

        // Handlers receive the inner collection as sender, not this list.
        m_values.CollectionChanged += value;


      }
      remove
      {

        m_values.CollectionChanged -= value;


      }
    }

    #endregion

    #region Explicit interface implementations
    int IList.Add( object value )
    {
      // A non-string value becomes null and makes Add throw ArgumentException.
      return Add( value as string );
    }

    void IList.Clear()
    {
      Clear();
    }

    bool IList.Contains( object value )
    {
      // A non-string value becomes null and yields false.
      return Contains( value as string );
    }

    int IList.IndexOf( object value )
    {
      return IndexOf( value as string );
    }

    void IList.Insert( int index, object value )
    {
      Insert( index, value as string );
    }

    bool IList.IsFixedSize
    {
      get
      {
        return this.IsFixedSize;
      }
    }

    bool IList.IsReadOnly
    {
      get
      {
        return this.IsReadOnly;
      }
    }

    void IList.Remove( object value )
    {
      // A non-string value becomes null and makes Remove throw.
      Remove( value as string );
    }

    void IList.RemoveAt( int index )
    {
      RemoveAt( index );
    }

    object IList.this[ int index ]
    {
      get
      {
        return this[index];
      }
      set
      {
        // A non-string value is stored as null.
        this[index] = value as string;
      }
    }

    void ICollection.CopyTo( Array array, int index )
    {
      CopyTo( array, index );
    }

    int ICollection.Count
    {
      get
      {
        return Count;
      }
    }

    bool ICollection.IsSynchronized
    {
      get
      {
        return this.IsSynchronized;
      }
    }

    object ICollection.SyncRoot
    {
      get
      {
        return this.SyncRoot;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    #endregion

    #region Private Fields

    /// <summary>
    /// The single store behind every member and event.
    /// </summary>
    private ObservableCollection<string> m_values = new ObservableCollection<string>();

    #endregion Private Fields
  }
}
