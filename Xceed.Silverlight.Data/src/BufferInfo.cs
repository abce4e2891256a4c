/*
 * Holds a buffer's current figures (size, capacity, request history) and the tuning values a
 * buffering algorithm reads: center of gravity, its threshold, history length and three [minimum,
 * maximum] ranges. Update writes the figures, and RequestsHistory hands out a read-only view that
 * is cached until a different history collection arrives. BufferConfiguration.Prepare calls Reset
 * when a different configuration than the recorded one is passed, then runs Initialize once while
 * IsInitialized is false. The Find methods there clamp their sizes with the range getters, which
 * return copies, so callers can read the ranges but change them only through the validating
 * setters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Xceed.Silverlight.Data
{
  internal sealed class BufferInfo
  {
    private int m_size;
    private int m_capacity;

    /// <summary>
    /// Cached read-only view of m_requestsHistoryContent, built lazily by RequestsHistory and set
    /// back to null whenever the content collection is replaced or cleared.
    /// </summary>
    private ICollection<BufferRequestInfo> m_readOnlyRequestsHistory;
    private ICollection<BufferRequestInfo> m_requestsHistoryContent;
    private double m_centerOfGravity;
    private double m_centerOfGravityThreshold;

    private int m_requestsHistoryLength;
    /// <summary>
    /// Each range array is laid out as [minimum, maximum] and is written only through SetRange, so
    /// both values are non-negative and minimum never exceeds maximum.
    /// </summary>
    private int[] m_capacityRange = new int[ 2 ];
    private int[] m_activePreFetchingSizeRange = new int[ 2 ];
    private int[] m_passivePreFetchingSizeRange = new int[ 2 ];

    internal BufferInfo()
    {
      // Reset clears the history and configuration links and sets the defaults: center of gravity
      // 0.5, threshold 0.05, history length 0, and every range from 0 to int.MaxValue.
      this.Reset();
    }

    #region Public Members

    public int Size
    {
      get { return m_size; }
    }

    public int Capacity
    {
      get { return m_capacity; }
    }

    public ICollection<BufferRequestInfo> RequestsHistory
    {
      get
      {
        if( m_readOnlyRequestsHistory == null )
        {
          // With no history supplied, an empty read-only list stands in, so callers always get a
          // collection rather than null.
          if( m_requestsHistoryContent == null )
            m_requestsHistoryContent = new List<BufferRequestInfo>( 0 ).AsReadOnly();

          // A collection that already reports itself read-only is handed out as is; any other is
          // wrapped so callers cannot add, remove or clear through this property.
          if( m_requestsHistoryContent.IsReadOnly )
            m_readOnlyRequestsHistory = m_requestsHistoryContent;
          else
            m_readOnlyRequestsHistory = new ReadOnlyCollectionWrapper<BufferRequestInfo>( m_requestsHistoryContent );
        }

        return m_readOnlyRequestsHistory;
      }
    }

    public double CenterOfGravity
    {
      get { return m_centerOfGravity; } 
    }

    public double CenterOfGravityThreshold
    {
      get { return m_centerOfGravityThreshold; }
    }

    public int[] CapacityRange
    {
      // A copy is returned, so changing the returned array does not alter the stored range;
      // BufferConfiguration reads element 0 as the minimum and element 1 as the maximum for its
      // clamping.
      get { return (int[])m_capacityRange.Clone(); }
    }

    public int[] ActivePreFetchingSizeRange
    {
      get { return (int[])m_activePreFetchingSizeRange.Clone(); }
    }

    public int[] PassivePreFetchingSizeRange
    {
      get { return (int[])m_passivePreFetchingSizeRange.Clone(); }
    }

    public object State
    {
      get;
      set;
    }

    /// <summary>
    /// Set by BufferConfiguration.Prepare to the configuration that initialized this instance; a
    /// different configuration passed to Prepare later causes a full Reset first.
    /// </summary>
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    internal BufferConfiguration BufferConfiguration
    {
      get;
      set;
    }

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    internal int RequestsHistoryLength
    {
      get { return m_requestsHistoryLength; }
    }

    /// <summary>
    /// Prepare calls the configuration's Initialize only while this is false and then sets it to
    /// true; CleanUp and Reset set it back to false.
    /// </summary>
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    internal bool IsInitialized
    {
      get;
      set;
    }

    public void SetCenterOfGravity( double value )
    {
      // Both ends are inclusive, so 0.0 and 1.0 are accepted and anything outside throws before
      // the field changes.
      if( ( value < 0.0 ) || ( value > 1.0 ) )
        throw new ArgumentOutOfRangeException( "value", "value must be greater than or equal to zero and less than or equal to one." );

      m_centerOfGravity = value;
    }

    public void SetCenterOfGravityThreshold( double value )
    {
      if( ( value < 0.0 ) || ( value > 1.0 ) )
        throw new ArgumentOutOfRangeException( "value", "value must be greater than or equal to zero and less than or equal to one." );

      m_centerOfGravityThreshold = value;
    }

    public void SetCapacityRange( int[] values )
    {
      this.SetRange( m_capacityRange, values );
    }

    public void SetCapacityRange( int minimum, int maximum )
    {
      this.SetRange( m_capacityRange, minimum, maximum );
    }

    public void SetActivePreFetchingSizeRange( int[] values )
    {
      this.SetRange( m_activePreFetchingSizeRange, values );
    }

    public void SetActivePreFetchingSizeRange( int minimum, int maximum )
    {
      this.SetRange( m_activePreFetchingSizeRange, minimum, maximum );
    }

    public void SetPassivePreFetchingSizeRange( int[] values )
    {
      this.SetRange( m_passivePreFetchingSizeRange, values );
    }

    public void SetPassivePreFetchingSizeRange( int minimum, int maximum )
    {
      this.SetRange( m_passivePreFetchingSizeRange, minimum, maximum );
    }

    public void SetRequestsHistoryLength( int value )
    {
      // Zero is allowed; only negative lengths are rejected.
      if( value < 0 )
        throw new ArgumentOutOfRangeException( "value", "value must be greater than or equal to zero." );

      m_requestsHistoryLength = value;
    }

#endregion

#region Internal Methods

    /// <summary>
    /// Size and capacity are always overwritten; the cached read-only view is dropped only when a
    /// different collection instance is passed, so passing the same instance again keeps the
    /// existing view.
    /// </summary>
    internal void Update( int size, int capacity, ICollection<BufferRequestInfo> requestsHistory )
    {
      m_size = size;
      m_capacity = capacity;

      if( !object.ReferenceEquals( requestsHistory, m_requestsHistoryContent ) )
      {
        m_requestsHistoryContent = requestsHistory;
        m_readOnlyRequestsHistory = null;
      }
    }

    /// <summary>
    /// CleanUp runs first, then the defaults are written; the range setters are used so the
    /// defaults go through the same validation as caller values.
    /// </summary>
    internal void Reset()
    {
      this.CleanUp();

      m_capacity = 0;
      m_centerOfGravity = 0.5;
      m_centerOfGravityThreshold = 0.05;
      m_requestsHistoryLength = 0;
      m_size = 0;
      this.SetCapacityRange( 0, int.MaxValue );
      this.SetActivePreFetchingSizeRange( 0, int.MaxValue );
      this.SetPassivePreFetchingSizeRange( 0, int.MaxValue );
    }

    /// <summary>
    /// Clears only the history, configuration link, initialization flag and State; size, capacity,
    /// center of gravity and ranges keep their values, unlike Reset.
    /// </summary>
    internal void CleanUp()
    {
      m_readOnlyRequestsHistory = null;
      m_requestsHistoryContent = null;
      this.BufferConfiguration = null;
      this.IsInitialized = false;
      this.State = null;
    }

#endregion

#region Private Methods

    private void SetRange( int[] range, int[] values )
    {
      // The array form must hold exactly two values, minimum first and maximum second.
      if( values == null )
        throw new ArgumentNullException( "values" );

      if( values.Length != 2 )
        throw new ArgumentException( "The specified range must contain a minimum and maximum value.", "values" );

      this.SetRange( range, values[ 0 ], values[ 1 ] );
    }

    /// <summary>
    /// All checks run before anything is written, so a rejected call leaves the range unchanged;
    /// for example (5, 3) throws because 5 &gt; 3, while (4, 4) is accepted as a single-value
    /// range.
    /// </summary>
    private void SetRange( int[] range, int minimum, int maximum )
    {
      if( minimum < 0 )
        throw new ArgumentException( "The value must be greater than or equal to zero.", "minimum" );

      if( maximum < 0 )
        throw new ArgumentException( "The value must be greater than or equal to zero.", "maximum" );

      if( minimum > maximum )
        throw new ArgumentOutOfRangeException( "minimum", "minimum must be less than or equal to maximum." );

      range[ 0 ] = minimum;
      range[ 1 ] = maximum;
    }

#endregion

    /// <summary>
    /// Live read-only view over another collection: reads, counts, copies and enumeration go to the
    /// wrapped collection, so later changes to it show through, while Add, Clear and Remove throw
    /// NotSupportedException.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    private class ReadOnlyCollectionWrapper<T> : ICollection<T>
    {
      ICollection<T> m_collection;

      internal ReadOnlyCollectionWrapper( ICollection<T> collection )
      {
        if( collection == null )
          throw new ArgumentNullException( "collection" );

        m_collection = collection;
      }

      bool ICollection<T>.IsReadOnly
      {
        get { return true; }
      }

      void ICollection<T>.Add( T item )
      {
        throw new NotSupportedException();
      }

      void ICollection<T>.Clear()
      {
        throw new NotSupportedException();
      }

      public bool Contains( T item )
      {
        return m_collection.Contains( item );
      }

      public void CopyTo( T[] array, int arrayIndex )
      {
        m_collection.CopyTo( array, arrayIndex );
      }

      public int Count
      {
        get { return m_collection.Count; }
      }

      bool ICollection<T>.Remove( T item )
      {
        throw new NotSupportedException();
      }

      public IEnumerator<T> GetEnumerator()
      {
        return m_collection.GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return this.GetEnumerator();
      }
    }
  }
}
