/*
 * Abstract node of a tree that indexes a sorted list of data items by group values. Each node
 * covers a contiguous run of item positions, given by IndexStart and Length, and caches StatResult
 * values keyed by StatFunction. Derived nodes implement adding, removing, locating and counting.
 * The base supplies the position bookkeeping used when items are inserted or removed elsewhere:
 * sliding shifts the start by one, and growing or shrinking changes the length by one. Stat reads
 * and writes that take a group value path act on this node's own cache only when the path is null,
 * so containers can route non-null paths to their children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  internal abstract class ListDataItemIndexNode
  {
    /// <summary>
    /// Cache of stat results for the range this node covers. It is built with the caller's
    /// comparer, so stat functions that compare equal share one entry.
    /// </summary>
    private Dictionary<StatFunction, StatResult> m_statResults;

    #region internal StatResult this[ StatFunction ] MEMBER

    internal StatResult this[ StatFunction statFunction ]
    {
      get
      {
        StatResult retVal;
        // A null function yields null instead of letting the dictionary throw.
        if( statFunction != null && m_statResults.TryGetValue( statFunction, out retVal ) )
        {
          return retVal;
        }

        return null;
      }
      set
      {
        if( statFunction != null )
        {
          // Removing before adding replaces any earlier result. Assigning null just clears the
          // entry, and a null function is ignored.
          m_statResults.Remove( statFunction );
          if( value != null )
          {
            m_statResults.Add( statFunction, value );
          }
        }
      }
    } 
    #endregion

    protected ListDataItemIndexNode( ListDataItemIndexConfiguration configuration, IEqualityComparer<StatFunction> statFunctionComparer, int level, int indexStart, int length )
    {
      if( configuration == null )
      {
        throw new ArgumentNullException( "configuration" );
      }

      if( statFunctionComparer == null )
      {
        throw new ArgumentNullException( "statFunctionComparer" );
      }

      // The level picks this depth's group comparer, so it must be a valid index into
      // GroupValueComparers.
      if( ( level < 0 ) || ( level >= configuration.GroupValueComparers.Count ) )
      {
        throw new ArgumentOutOfRangeException( "level" );
      }

      // Both setters validate their input: a negative start or a length below one throws, so a
      // node never covers an empty range.
      this.SetIndexStart( indexStart );
      this.SetLength( length );

      this.ItemComparer = configuration.GroupValueComparers[ level ];

      m_statResults = new Dictionary<StatFunction, StatResult>( statFunctionComparer );
    }


    #region protected IComparer ItemComparer {get; private set} EventuallyInlineProperty MEMBER

    protected IComparer ItemComparer
    {
      get;
      private set;
    } 
    #endregion

    #region internal int IndexStart {get; private set} EventuallyInlineProperty MEMBER

    internal int IndexStart
    {
      get;
      private set;
    }

    protected void SetIndexStart( int value )
    {
      if( value < 0 )
      {
        throw new ArgumentOutOfRangeException( "value", "value must be greater than or equal to zero." );
      }

      this.IndexStart = value;
    }
    #endregion

    #region internal int Length {get; private set} EventuallyInlineProperty MEMBER

    internal int Length
    {
      get;
      private set;
    }

    protected void SetLength( int value )
    {
      // Zero is rejected, so a node that loses its last item cannot shrink to nothing; Remove
      // returns true instead and the parent drops the node.
      if( value <= 0 )
      {
        throw new ArgumentOutOfRangeException( "value", "value must be greater than zero." );
      }

      this.Length = value;
    }
    #endregion


    internal virtual void ClearStatResults()
    {
      m_statResults.Clear();
    }

    internal virtual StatResult GetStatValue( StatFunction statFunction, LinkedListNode<object> groupValue )
    {
      // A non-null path names a deeper group, which this base node does not hold, so no result is
      // returned.
      if( groupValue != null )
      {
        return null;
      }

      return this[ statFunction ];
    }

    internal virtual void SetStatValue( StatFunction statFunction, LinkedListNode<object> groupValue, StatResult statResult )
    {
      if( groupValue == null )
      {
        this[ statFunction ] = statResult;
      }
    }


    internal abstract void Add( LinkedListNode<object> groupValue );

    internal virtual void SlideLeft()
    {
      // At IndexStart 0 this throws through SetIndexStart, since a start of -1 is rejected.
      this.SetIndexStart( this.IndexStart - 1 );
    }

    internal virtual void SlideRight()
    {
      this.SetIndexStart( this.IndexStart + 1 );
    }

    internal void Grow()
    {
      this.SetLength( this.Length + 1 );
    }

    internal void Shrink()
    {
      this.SetLength( this.Length - 1 );
    }

    internal abstract bool Remove( int index );

    internal abstract int GetDataItemIndex( LinkedListNode<object> groupValue, bool reverseOrder, bool skipStartingItem );

    internal abstract bool GetGroupCount( LinkedListNode<int> groupCount );

    internal abstract bool GetGroupCount( LinkedListNode<int> groupCount, LinkedListNode<object> groupValue );

    internal abstract bool GetGroupCount( LinkedListNode<int> groupCount, LinkedListNode<object> groupValue, bool reverseOrder, bool skipStartingItem );

    internal abstract bool GetGroupCount( LinkedListNode<int> groupCount, LinkedListNode<object> filterGroupValue, LinkedListNode<object> groupValue, bool reverseOrder, bool skipStartingItem );
  }
}
