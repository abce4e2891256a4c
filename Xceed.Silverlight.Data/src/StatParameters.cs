/*
 * Value key for a stat request: the stat functions, the data path they target, and an optional
 * context. Constructors chain so that a missing path becomes DataPath.Empty and a missing context
 * becomes null. Equality and hashing compare functions by equivalence, so two requests for
 * equivalent functions on the same path and context match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  internal struct StatParameters
  {
    internal StatParameters( IEnumerable<StatFunction> statFunctions )
      : this( statFunctions, context: null )
    {
    }

    internal StatParameters( IEnumerable<StatFunction> statFunctions, DataPath targetPath )
      : this( statFunctions, targetPath, context: null )
    {
    }

    internal StatParameters( IEnumerable<StatFunction> statFunctions, DataSourceContext context )
      : this( statFunctions, DataPath.Empty, context )
    {
    }

    /// <summary>
    /// Calling this() first zero-initializes the struct so the auto-property setters can be used
    /// here; statFunctions and targetPath must not be null, but context may be.
    /// </summary>
    internal StatParameters( IEnumerable<StatFunction> statFunctions, DataPath targetPath, DataSourceContext context )
      : this()
    {
      if( statFunctions == null )
        throw new ArgumentNullException( "statFunctions" );
      if( targetPath == null )
        throw new ArgumentNullException( "targetPath" );

      this.StatFunctions = statFunctions;
      this.TargetPath = targetPath;
      this.Context = context;
    }

    internal IEnumerable<StatFunction> StatFunctions
    {
      get;
      private set;
    }

    internal IEnumerable<object> GroupValues
    {
      get
      {
        // Yields the Data of each GroupDataItem along the path, in path order, and is recomputed
        // on every enumeration.
        return this.TargetPath.Path.Where( dataItem => dataItem is GroupDataItem )
          .Select( groupItem => groupItem.Data );
      }
    }

    internal DataPath TargetPath
    {
      get;
      private set;
    }

    internal DataSourceContext Context
    {
      get;
      private set;
    }

    public override bool Equals( object obj )
    {
      if( !( obj is StatParameters ) )
        return false;

      var second = ( StatParameters )obj;
      // Functions are compared in order through the equivalence comparer, so the same functions in
      // a different order are unequal.
      return Equals( this.TargetPath, second.TargetPath ) &&
        Equals( this.Context, second.Context ) &&
        this.StatFunctions.SequenceEqual( second.StatFunctions, StatFunctionComparerInstance );
    }

    public override int GetHashCode()
    {
      // Cached on first call; the properties are set only in the constructor, so the value cannot
      // change. Context is left out, which still keeps equal values hashing equal. Equivalence
      // keys are XORed, so two equivalent functions cancel: path hash ^ k ^ k equals the path
      // hash.
      if( m_hashCode == null )
      {
        m_hashCode = this.TargetPath.GetHashCode();
        foreach( var statFunction in this.StatFunctions )
        {
          m_hashCode ^= statFunction.GetEquivalenceKey();
        }
      }

      return m_hashCode.Value;
    }

    public static bool operator ==( StatParameters p1, StatParameters p2 )
    {
      // Static object.Equals boxes both values and calls the override above.
      return Equals( p1, p2 );
    }

    public static bool operator !=( StatParameters p1, StatParameters p2 )
    {
      return !Equals( p1, p2 );
    }

    #region Fields private

    private static readonly StatFunctionComparer StatFunctionComparerInstance = new StatFunctionComparer();

    private int? m_hashCode;

    #endregion Fields private

    #region Class StatFunctionComparer

    private class StatFunctionComparer : IEqualityComparer<StatFunction>
    {
      #region IEqualityComparer implementation

      public int GetHashCode( StatFunction obj )
      {
        return obj.GetEquivalenceKey();
      }

      public bool Equals( StatFunction x, StatFunction y )
      {
        return StatFunction.AreEquivalents( x, y );
      }

      #endregion IEqualityComparer implementation
    }

    #endregion Class StatFunctionComparer
  }
}
