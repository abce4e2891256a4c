using System.Collections;
using System.Collections.Generic;
using Xceed.Utils;
using System;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  // Represents a tree path to a data item.
  // A DataPath is read-only. It cannot be modified after it is created.
  internal class DataPath
    : IEnumerable<DataItem>
  {
    #region Constructor

    #region Simple

    /// <summary>
    /// A single-item path holds just that item; a null item is rejected so every stored entry stays
    /// non-null.
    /// </summary>
    public DataPath( DataItem obj )
    {
      if( obj == null )
        throw new ArgumentNullException( "obj" );

      m_path = new DataItem[] { obj };
    }

    public DataPath( DataItem[] objectPath )
      : this( objectPath, objectPath.Length, false )
    {
    }

    public DataPath( DataItem[] objectPath, int length )
      : this( objectPath, length, false )
    {
    }

    internal DataPath( DataItem[] objectPath, bool useClientArray )
      : this( objectPath, objectPath.Length, useClientArray )
    {
    }

    /// <summary>
    /// Only the first length items are validated and kept. With useClientArray the caller's array
    /// becomes the storage itself, so it must match length exactly and must not be changed by the
    /// caller afterwards.
    /// </summary>
    internal DataPath( DataItem[] objectPath, int length, bool useClientArray )
    {
      if( objectPath == null )
        throw new ArgumentNullException( "objectPath" );

      if( length < 0 )
        throw new ArgumentOutOfRangeException( "length", "length must be greater than or equal to zero." );

      if( objectPath.Length < length )
        throw new ArgumentException( "The length of the specified DataItem array must be greater than or equal to the specified length.", "objectPath" );

      for( int i = 0; i < length; i++ )
      {
        if( objectPath[ i ] == null )
          throw new ArgumentException( "The specified DataItem array cannot contain null items.", "objectPath" );
      }

      if( !useClientArray )
      {
        // The default copies the array so later changes to the caller's array cannot alter this
        // read-only path.
        DataItem[] cloneArray = new DataItem[ length ];
        Array.Copy( objectPath, cloneArray, length );
        m_path = cloneArray;
      }
      else
      {
        if( length != objectPath.Length )
          throw new InvalidOperationException( "The objectPath length is inconsistent with the length parameter." );

        m_path = objectPath;
      }
    }

    #endregion

    #region Complex

    /// <summary>
    /// Initializes a new instance of the <see cref="DataPath"/> class.
    /// </summary>
    /// <param name="parentPath">The parent path.</param>
    /// <param name="child">The child.</param>
    public DataPath( DataItem[] parentPath, DataItem child )
    {
      if( parentPath == null )
        throw new ArgumentNullException( "parentPath" );
      if( child == null )
        throw new ArgumentNullException( "child" );

      // Allocate an array big enough to hold all items in the parent path
      // plus the specified child.
      m_path = new DataItem[ parentPath.Length + 1 ];

      // Copy the parent path.
      Array.Copy( parentPath, m_path, parentPath.Length );

      // Finally add the child.
      m_path[ m_path.Length - 1 ] = child;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataPath"/> class.
    /// </summary>
    /// <param name="rootItem">The root item.</param>
    /// <param name="children">The children.</param>
    public DataPath( DataItem rootItem, DataItem[] children )
    {
      if( rootItem == null )
        throw new ArgumentNullException( "rootItem" );
      if( children == null )
        throw new ArgumentNullException( "children" );

      // Allocate an array big enough to hold the root item
      // plus the specified children.
      m_path = new DataItem[ children.Length + 1 ];

      // Add the root item first.
      m_path[ 0 ] = rootItem;

      // Copy the children.
      Array.Copy( children, 0, m_path, 1, children.Length );
    }

    #endregion

    #endregion // Constructor

    #region Public Properties

    /// <summary>
    /// Creates a new path for this path's parent.
    /// </summary>
    /// <value>The parent path.</value>
    /// <returns>
    /// A new <see cref="DataPath"/> object.
    /// </returns>
    public DataPath ParentPath
    {
      get
      {
        // A path of depth one has no parent and yields null. An empty path is not handled here,
        // and Empty would fail on the array allocation with length -1.
        if( m_path.Length == 1 )
          return null;

        // Allocate an array big enough to hold all items in this path
        // except the last one.
        DataItem[] parentPath = new DataItem[ m_path.Length - 1 ];

        // Copy the array of items.
        Array.Copy( m_path, parentPath, parentPath.Length );
        // The freshly made array is handed over without a second copy, because nothing else refers
        // to it.
        return new DataPath( parentPath, true );
      }
    }

    /// <summary>
    /// Throws on an empty path, because there is no last item.
    /// </summary>
    public DataItem LastChild { get { return m_path[ m_path.Length - 1 ]; } }

    /// <summary>
    /// Gets the depth of this path.
    /// Therefore, an empty path has a depth of 0.
    /// </summary>
    /// <value>The length.</value>
    public int Depth
    {
      get { return m_path.Length; }
    }

    #endregion // Public Properties

    #region Private Properties

    /// <summary>
    /// Returns the internal array itself, so writing to it would change this path and its hash
    /// code.
    /// </summary>
    internal DataItem[] Path
    {
      get { return m_path; }
    }

    public DataItem this[ int index ]
    {
      get
      {
        // Only the upper bound is checked; a negative index fails in the array access instead.
        if( index >= Depth )
          throw new ArgumentOutOfRangeException( "index", "index must be less than the path depth." );

        return m_path[ index ];
      }
      // Writing changes the path in place, which changes GetHashCode; avoid this while the path is
      // a key in a hash table.
      internal set
      {
        if( index >= Depth )
          throw new ArgumentOutOfRangeException( "index", "index must be less than the path depth." );
        if( value == null )
          throw new ArgumentNullException( "Index" );

        m_path[ index ] = value;
      }
    }

    #endregion

    #region Public Methods

    public DataPath CreateChildPath( DataItem child )
    {
      return new DataPath( m_path, child );
    }

    /// <summary>
    /// Creates a path composed of the scope specified by the arguments
    /// plus the current path.
    /// The current path is inserted first, followed by the scope.
    /// </summary>
    /// <param name="childPath">The child path.</param>
    /// <param name="startIndex">Start index.</param>
    /// <param name="length">The length.</param>
    /// <returns></returns>
    public DataPath CreateChildPath( DataPath childPath, int startIndex, int length )
    {
      int nChildPathDepth = childPath.Depth;

      // Validate input parameters.      
      if( startIndex >= nChildPathDepth )
        throw new ArgumentOutOfRangeException( "startIndex", "startIndex must be less than the childPath's depth." );

      if( ( startIndex + length ) > nChildPathDepth )
        throw new ArgumentOutOfRangeException( "length", "length must be less than or equal to the childPath's scope." );

      // Allocate an array big enough to hold all items in the path and the specified scope of childPath.
      var arrayPath = new DataItem[ Depth + length ];

      // Copy the parent path.
      Array.Copy( m_path, 0, arrayPath, 0, m_path.Length );

      // Finally copy the child path that starts at startIndex.
      Array.Copy( childPath.m_path, startIndex, arrayPath, m_path.Length, length );

      return new DataPath( arrayPath, true );
    }

    /// <summary>
    /// Creates an ancestor path relatively to this instance path.
    /// If the argument is greater than Depth this method throws.
    /// </summary>
    /// <param name="depth">The depth.</param>
    /// <returns></returns>
    public DataPath CreateAncestorPath( int depth )
    {
      // A negative depth is not rejected here; it fails when the array is allocated.
      if( depth > Depth )
        throw new ArgumentOutOfRangeException( "depth", "depth must be less than or equal to the actual path depth." );

      return CreateAncestorOrSamePath( depth );
    }

    /// <summary>
    /// Creates the ancestor path based on the specified depth. If the specified depth
    /// is equal to 0, then it returns a path with no items.
    /// </summary>
    /// <param name="depth">The depth.</param>
    /// <returns></returns>
    public DataPath CreateAncestorOrSamePath( int depth )
    {
      // The copy is made so the new path shares no storage with this one. Depth 0 gives an empty
      // path.
      DataItem[] itemArray = new DataItem[ depth ];

      Array.Copy( m_path, 0, itemArray, 0, depth );

      DataPath dataPath = new DataPath( itemArray, true );

      return dataPath;
    }

    /// <summary>
    /// Checks whether this path is an ancestor of the specified path.
    /// </summary>
    /// <param name="childPath">The child path.</param>
    /// <returns></returns>
    public bool IsAncestorOf( DataPath childPath )
    {
      // Strictly shorter is required, so a path is never its own ancestor; Equals covers the
      // same-path case.
      return ( m_path.Length < childPath.m_path.Length ) &&
             ( AreSameItems( m_path, childPath.m_path, m_path.Length ) );
    }

    /// <summary>
    /// Checks whether this path is an ancestor of the specified path.
    /// </summary>
    /// <param name="arrayPath">The child path items.</param>
    /// <param name="validDepth">The depth of the arrayPath</param>
    /// <returns></returns>
    internal bool IsAncestorOf( DataItem[] arrayPath, int validDepth )
    {
      // validDepth limits how much of arrayPath counts, so a reused buffer with spare slots can be
      // compared without trimming it.
      return ( m_path.Length < validDepth ) &&
             ( AreSameItems( m_path, arrayPath, m_path.Length ) );
    }
    /// <summary>
    /// Copies the items of the path to a new array.
    /// </summary>
    /// <returns></returns>
    public DataItem[] ToArray()
    {
      // A fresh array is returned, so callers can change it without affecting the path.
      DataItem[] items = new DataItem[ Depth ];
      m_path.CopyTo( items, 0 );

      return items;
    }

    #region IEnumerable impl

    public IEnumerator<DataItem> GetEnumerator()
    {
      foreach( DataItem item in m_path )
      {
        yield return item;
      }
    }

    #region IEnumerable impl

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion

    #endregion

    #endregion

    #region Public non-virtual methods

    /// <summary>
    /// Returns a <see cref="T:System.Boolean"/> that indicates whether
    /// this path is a descendant of the specified path.
    /// </summary>
    /// <returns>
    /// true if this path is a descendant of the specified path.
    /// false otherwise.
    /// </returns>
    /// <param name="parentPath">A <see cref="DataPath"/> object.</param>
    public bool IsDescendantOf( DataPath parentPath )
    {
      if( parentPath == null )
        throw new ArgumentNullException( "parentPath" );

      return parentPath.IsAncestorOf( this );
    }

    /// <summary>
    /// Returns a hash code for this path, computed from the hash codes
    /// of its items.
    /// </summary>
    /// <returns>
    /// A hash code for this path.
    /// </returns>
    public override int GetHashCode()
    {
      // XOR does not depend on order, so [A, B] and [B, A] hash the same, and a repeated item
      // cancels out. Equals still tells such paths apart.
      int xorSum = 0;

      var depth = m_path.Length;
      for( int i = 0; i < depth; i++ )
      {
        var currentPathItem = m_path[ i ];
        xorSum ^= currentPathItem.GetHashCode();
      }

      return xorSum;
    }

    /// <summary>
    /// Returns a value that indicates whether this path is
    /// identical to a specified path.
    /// </summary>
    /// <returns>
    /// Returns true if this path is the same as
    /// the path represented by obj; otherwise, false.
    /// </returns>
    /// <param name="obj">
    /// An object to compare with this path.
    /// </param>
    public override bool Equals( object obj )
    {
      var valueAsDataPath = obj as DataPath;
      if( valueAsDataPath == null )
        return false;

      if( ( this.m_path.Length != valueAsDataPath.m_path.Length ) )
        return false;

      return AreSameItems( m_path, valueAsDataPath.m_path, m_path.Length );
    }

    #endregion // Public non-virtual methods

    #region Private

    #region Private non-virtual methods

    /// <summary>
    /// Uses object.Equals, so an item's own Equals override decides whether two items match. Both
    /// arrays must hold at least len items.
    /// </summary>
    internal static bool AreSameItems( DataItem[] array1, DataItem[] array2, int len )
    {
      for( int i = 0; i < len; i++ )
      {
        if( !Equals( array1[ i ], array2[ i ] ) )
          return false;
      }
      return true;
    }

    #endregion // Private non-virtual methods

    #endregion // Private

    #region Data members

    private DataItem[] m_path;

    /// <summary>
    /// A shared depth-0 path. LastChild and ParentPath must not be called on it.
    /// </summary>
    public static readonly DataPath Empty = new DataPath( new DataItem[ 0 ] );

    #endregion
  }
}
