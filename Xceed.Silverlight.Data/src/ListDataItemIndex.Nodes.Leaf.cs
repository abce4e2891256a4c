using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// A leaf covers one run of items that share all group values. The items are sorted on the
  /// SortOrder property at this level and searched through the injected binarySearch.
  /// </summary>
  [DebuggerDisplay( "Length = {Length}" )]
  internal class ListDataItemIndexLeaf : ListDataItemIndexNode
  {
    private class TargetValue : RawDataItem
    {
      internal TargetValue( object value )
        : base( value )
      {
      }

      /// <summary>
      /// The probe returns its own value for any member name, so it compares against the list
      /// item's member value.
      /// </summary>
      protected override bool FindDataMemberValue( string memberName, out object value )
      {
        value = this.Data;
        return true;
      }
    }

    private class MemberValueComparer : IComparer<RawDataItem>
    {
      private string m_memberName;
      private IComparer m_comparer;

      internal MemberValueComparer( string memberName, IComparer comparer )
      {
        if( comparer == null )
        {
          throw new ArgumentNullException( "comparer" );
        }

        m_memberName = memberName;
        m_comparer = comparer;
      }

      public int Compare( RawDataItem x, RawDataItem y )
      {
        if( ( x == null ) || ( y == null ) )
        {
          throw new DataInternalException();
        }

        object xResult = x.GetDataMemberValue( m_memberName );
        object yResult = y.GetDataMemberValue( m_memberName );

        return m_comparer.Compare( xResult, yResult );
      }
    }

    private string m_memberName;
    private Func<int, int, RawDataItem, IComparer<RawDataItem>, int> m_binarySearch;

    internal ListDataItemIndexLeaf( ListDataItemIndexConfiguration configuration, IEqualityComparer<StatFunction> statFunctionComparer, int level, int indexStart, int length, Func<int, int, RawDataItem, IComparer<RawDataItem>, int> binarySearch )
      : base( configuration, statFunctionComparer, level, indexStart, length )
    {
      if( configuration == null )
      {
        throw new ArgumentNullException( "configuration" );
      }

      if( ( level < 0 ) || ( level >= configuration.SortOrder.Count ) )
      {
        throw new ArgumentOutOfRangeException( "level" );
      }

      if( binarySearch == null )
      {
        throw new ArgumentNullException( "binarySearch" );
      }

      m_memberName = configuration.SortOrder[ level ].PropertyName;
      m_binarySearch = binarySearch;
    }

    internal override void Add( LinkedListNode<object> groupValue )
    {
      if( groupValue == null )
      {
        throw new ArgumentNullException( "groupValue" );
      }

      this.Grow();
    }

    internal override bool Remove( int index )
    {
      // A true result means the last item left. The Length stays at one so the parent can discard
      // this leaf.
      if( this.Length <= 1 )
      {
        return true;
      }

      this.Shrink();
      return false;
    }

    internal override int GetDataItemIndex( LinkedListNode<object> groupValue, bool reverseOrder, bool skipStartingItem )
    {
      int retVal;
      this.FindDataItemIndex( groupValue, reverseOrder, skipStartingItem, out retVal );

      return retVal;
    }

    internal override bool GetGroupCount( LinkedListNode<int> groupCount )
    {
      if( groupCount != null )
      {
        groupCount.Value += this.Length;
      }

      return true;
    }

    internal override bool GetGroupCount( LinkedListNode<int> groupCount, LinkedListNode<object> groupValue )
    {
      if( groupValue == null )
      {
        return this.GetGroupCount( groupCount );
      }

      // check if the value is there
      int index;
      bool found = this.FindDataItemIndex( groupValue, false, false, out index );

      // the data is not in the group
      if( !found )
      {
        return false;
      }

      // count current item
      if( groupCount != null )
      {
        groupCount.Value += 1;
      }

      return true;
    }

    internal override bool GetGroupCount( LinkedListNode<int> groupCount, LinkedListNode<object> groupValue, bool reverseOrder, bool skipStartingItem )
    {
      if( ( groupCount == null ) || ( groupValue == null ) )
      {
        return this.GetGroupCount( groupCount );
      }

      // check if the value is there
      int index;
      this.FindDataItemIndex( groupValue, reverseOrder, skipStartingItem, out index );

      // the value is before the whole group OR it is after it
      if( ( index < this.IndexStart ) || ( index >= ( this.IndexStart + this.Length ) ) )
      {
        return false;
      }

      // count current item & the rest
      groupCount.Value += reverseOrder ? ( index - this.IndexStart + 1 ) : ( this.IndexStart + this.Length - index );

      return true;
    }

    internal override bool GetGroupCount( LinkedListNode<int> groupCount, LinkedListNode<object> filterGroupValue, LinkedListNode<object> groupValue, bool reverseOrder, bool skipStartingItem )
    {
      if( filterGroupValue == null )
      {
        return this.GetGroupCount( groupCount, groupValue, reverseOrder, skipStartingItem );
      }

      if( groupCount == null )
      {
        return this.GetGroupCount( groupCount );
      }

      // check if the value is found
      int filterValueIndex;
      bool filterValueFound = this.FindDataItemIndex( filterGroupValue, reverseOrder, skipStartingItem, out filterValueIndex );

      // not even in this group
      if( !filterValueFound )
      {
        return false;
      }

      // get the index of the value being filtered
      int groupValueIndex;
      this.FindDataItemIndex( groupValue, reverseOrder, skipStartingItem, out groupValueIndex );

      // special case, check if the filter overflows
      if( ( !reverseOrder && ( groupValueIndex > filterValueIndex ) ) || ( reverseOrder && ( groupValueIndex < filterValueIndex ) ) )
      {
        return false;
      }

      // count current item
      groupCount.Value += 1;

      return true;
    }

    // will target the first value that has the same value that we are looking for.
    // will skip all non-related values at the same time.
    private bool FindDataItemIndex( LinkedListNode<object> groupValue, bool reverseOrder, bool skipStartingItem, out int index )
    {
      if( groupValue == null )
      {
        // the needed value does not exist in this group or parent group.
        // it means the last index of this group or parent group must be returned
        // taking the reverseOrder and skipStartingItem into account.
        if( skipStartingItem )
        {
          index = reverseOrder ? this.IndexStart - 1 : this.IndexStart + this.Length;
        }
        else
        {
          index = reverseOrder ? ( this.IndexStart + this.Length - 1 ) : this.IndexStart;
        }

        return true;
      }

      // the comparer
      var target = new TargetValue( groupValue.Value );
      IComparer<RawDataItem> comparer = new MemberValueComparer( m_memberName, this.ItemComparer );
      // binarySearch must follow the List<T>.BinarySearch convention: it searches only
      // [IndexStart, IndexStart + Length) and returns the bitwise complement of the insertion
      // point on a miss.
      index = m_binarySearch( this.IndexStart, this.Length, target, comparer );
      if( index >= 0 )
      {
        // skip startingItem from the list MUST be handled here
        if( skipStartingItem )
        {
          index += ( reverseOrder ? -1 : 1 );
        }

        return true;
      }
      else
      {
        index = ~index;

        // when we go in reverse order, we must also get the previous item
        // if not, there are cases where the results are off by one (when looking for group count)
        if( reverseOrder )
        {
          // In reverse order a missing value maps to the item just before its insertion point,
          // which can be IndexStart - 1.
          index--;
        }

        return false;
      }
    }
  }
}
