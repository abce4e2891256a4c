using System;
using System.Linq;
using System.Diagnostics;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// A position expressed either as an item or as another source position plus an offset; exactly
  /// one of the two bases is in use, chosen by the constructor.
  /// </summary>
  [DebuggerDisplay( "DummyPosition<T>( UseBaseItem={m_useBaseItem}, BaseItem={m_baseItem}, BasePosition={m_baseSourcePosition}, Offset={m_baseOffset}, RealPosition={m_realPosition} )" )]
  internal class DummyPosition<T> : SourcePosition
  {

    private bool m_useBaseItem;
    private T m_baseItem;
    private SourcePosition m_baseSourcePosition;
    private long m_baseOffset;
    private bool m_approximateOffset;
    private SourcePosition m_realPosition;

    /// <summary>
    /// Creates a SourcePosition object that will be equivalent to 
    /// the specified base position
    /// </summary>
    /// <param name="position">The base position that will be copied.</param>
    /// <param name="positionOffset">An optional offset that will be applied to the position.</param>
    /// <param name="approximateOffset">If true, the expected position may not be the real offset.</param>
    internal DummyPosition( SourcePosition position, long positionOffset, bool approximateOffset )
    {
      if( position == null )
        throw new ArgumentNullException( "position" );

      // An item position here must wrap a T, since the position stands for an item of the generic
      // type.
      if( position is ItemPosition && !( ( (ItemPosition)position ).Item is T ) )
        throw new InvalidOperationException( "The ItemPosition must contain a valid item of the generic type." );

      // Set the base position.
      m_useBaseItem = false;
      m_baseSourcePosition = position;
      m_baseOffset = positionOffset;
      m_approximateOffset = approximateOffset;
    }

    /// <summary>
    /// Creates a SourcePosition object that will be equivalent to 
    /// the item position of the specified item.
    /// </summary>
    /// <param name="baseItem">The base item of the new position.</param>
    internal DummyPosition( T baseItem )
      : this( baseItem, 0, false )
    {
    }

    /// <summary>
    /// Creates a SourcePosition object that will be equivalent to 
    /// the item position of the specified item with the specified offset.
    /// </summary>
    /// <param name="baseItem"> The base position that will be copied.</param>
    /// <param name="positionOffset"> An optional offset that will be applied to the position.</param>
    /// <param name="approximateOffset"> If true, the expected position may not be the real offset.</param>
    internal DummyPosition( T baseItem, long positionOffset, bool approximateOffset )
    {
      // No null check on the item here, unlike the source-position constructor.
      m_useBaseItem = true;
      m_baseItem = baseItem;
      m_baseOffset = positionOffset;
      m_approximateOffset = approximateOffset;
    }

    /// <summary>
    /// Gets a value indicating whether or not the position is 
    /// based on an item.
    /// </summary>
    public bool BasedOnItem
    {
      get
      {
        return m_useBaseItem;
      }
    }

    /// <summary>
    /// Gets the base item of the position.
    /// </summary>
    public T BaseItem
    {
      get
      {
        // Only valid for item-based positions; the source-position accessor enforces the opposite
        // case.
        if( !this.BasedOnItem )
          throw new InvalidOperationException( "The position is not based on an item." );

        return m_baseItem;
      }
    }

    /// <summary>
    /// Gets the base source position of this position.
    /// </summary>
    public SourcePosition BaseSourcePosition
    {
      get
      {
        if( this.BasedOnItem )
          throw new InvalidOperationException( "The position is not based on a source position." );

        return m_baseSourcePosition;
      }
    }

    /// <summary>
    /// Gets the offset of the position. This offset is counted from
    /// the base position
    /// </summary>
    public long BaseOffset
    {
      get
      {
        return m_baseOffset;
      }
    }

    /// <summary>
    /// Gets a boolean value indicating whether or not the 
    /// position contains an approximate expected position.
    /// </summary>
    public bool BaseApproximateOffset
    {
      get
      {
        return m_approximateOffset;
      }
    }

    /// <summary>
    /// Null until assigned; once set it can only be replaced by another non-null position.
    /// </summary>
    internal SourcePosition RealPosition
    {
      get
      {
        return m_realPosition;
      }
      set
      {
        if( null == value )
          throw new ArgumentNullException( "RealPosition" );

        m_realPosition = value;
      }
    }
  }
}
