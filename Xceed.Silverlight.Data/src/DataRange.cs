/*
 * DataRange describes a span of rows between a start and an end bound under the sort descriptions
 * of a DataRangeContext, plus the context's filters. The All, From and To factories turn each
 * bound into a position: key dictionaries become SortPositions, and DataPaths become ItemPositions
 * whose sort values are read from the item. The private constructor validates its input, computes
 * AffectedSortDirection, checks the key dictionaries against the sorts, and may swap the bounds,
 * in that order, since the swap reads AffectedSortDirection. Contains combines IsOutside, a
 * key-by-key comparison against each bound, with IsFilteredOut, whose predicate is built on first
 * use and cached.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// After construction only m_filterPredicate changes, because SwapBoundaries and the
  /// AffectedSortDirection setter run from the constructor alone.
  /// </summary>
  [SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The DataRange class is intentionally declared as a single class and it is normal for it to display a higher level of coupling." )]
  internal sealed class DataRange
  {
    #region Private Members

    /// <summary>
    /// Holds SourcePosition.BeforeFirst or AfterLast, a SortPosition or an ItemPosition, depending
    /// on the factory used; never null once constructed.
    /// </summary>
    private SourcePosition m_startRangePosition;
    private SourcePosition m_endRangePosition;
    private bool m_isStartInclusive;
    private bool m_isEndInclusive;
    private DataRangeContext m_context;
    private bool m_isSelectionRangeInclusive;

    /// <summary>
    /// Maps sort property names to the bound's values; the constructor allows null only when the
    /// matching position is out of bound.
    /// </summary>
    private IDictionary<string, object> m_startRange;
    private IDictionary<string, object> m_endRange;
    /// <summary>
    /// Built lazily by IsFilteredOut and reused; stays null while the context defines no filter, so
    /// each call retries the build.
    /// </summary>
    private Func<object, bool> m_filterPredicate;

    #endregion

    #region Constructor

    /// <summary>
    /// When a factory gets a null context it also leaves the position null, so the
    /// rangeStartPosition check fires before the context check.
    /// </summary>
    private DataRange( IDictionary<string, object> rangeStart, SourcePosition rangeStartPosition, bool startInclusive, IDictionary<string, object> rangeEnd, SourcePosition rangeEndPosition, bool endInclusive, DataRangeContext context, bool isSelectionRangeInclusive )
    {
      if( rangeStartPosition == null )
        throw new ArgumentNullException( "rangeStartPosition" );

      if( rangeEndPosition == null )
        throw new ArgumentNullException( "rangeEndPosition" );

      // An in-bound position needs key values, because IsOutside and MakeStartRangeLowest compare
      // against them.
      if( ( rangeStart == null ) && ( !rangeStartPosition.IsOutOfBound ) )
        throw new ArgumentException( "rangeStart cannot be null when the rangeStartPosition is within bounds.", "rangeStart" );

      if( ( rangeEnd == null ) && ( !rangeEndPosition.IsOutOfBound ) )
        throw new ArgumentException( "rangeEnd cannot be null when the rangeEndPosition is within bounds.", "rangeEnd" );

      if( context == null )
        throw new ArgumentNullException( "context" );

      m_startRange = rangeStart;
      m_startRangePosition = rangeStartPosition;
      m_isStartInclusive = startInclusive;
      m_endRange = rangeEnd;
      m_endRangePosition = rangeEndPosition;
      m_isEndInclusive = endInclusive;
      m_context = context;
      m_isSelectionRangeInclusive = isSelectionRangeInclusive;

      // Computed on the bounds as passed; the direction found is the same either way round, since
      // the test only asks which sort differs.
      this.AffectedSortDirection = this.GetSortAffectingDataRangeDirection();

      // Validation precedes the swap so that errors report the caller's dictionaries.
      this.CheckDataRangeConsistency();
      this.MakeStartRangeLowest();
    }

    #endregion

    #region Public Properties

    internal SourcePosition StartPosition
    {
      get
      {
        return m_startRangePosition;
      }
    }

    internal SourcePosition EndPosition
    {
      get
      {
        return m_endRangePosition;
      }
    }

    internal bool IsStartPositionInclusive
    {
      get
      {
        return m_isStartInclusive;
      }
    }

    internal bool IsEndPositionInclusive
    {
      get
      {
        return m_isEndInclusive;
      }
    }

    internal DataRangeContext Context
    {
      get
      {
        return m_context;
      }
    }

    internal bool IsSelectionRangeInclusive
    {
      get
      {
        return m_isSelectionRangeInclusive;
      }
    }

    /// <summary>
    /// Direction of the first sort that separates the two bounds; MakeStartRangeLowest uses it to
    /// decide whether to swap them.
    /// </summary>
    internal ListSortDirection AffectedSortDirection
    {
      get;
      private set;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Callers run this only after CreateItemPosition succeeded, so the cast holds; a sort property
    /// listed twice makes Dictionary.Add throw.
    /// </summary>
    private static IDictionary<string, object> ExtractValues( DataPath dataPath, IEnumerable<SortDescription> sortDescriptions )
    {
      var result = new Dictionary<string, object>();

      var item = ( RawDataItem )dataPath.LastChild;

      foreach( var sortDesc in sortDescriptions )
      {
        var propertyName = sortDesc.PropertyName;
        var value = item.GetDataMemberValue( propertyName );
        result.Add( propertyName, value );
      }

      return result;
    }

    /// <summary>
    /// Sorts missing from keyValues are skipped, so with sorts [A, B] and keys {A=3} the position
    /// holds values [3]; startBefore selects StartPosition.Before, otherwise After.
    /// </summary>
    private static SortPosition CreateSortPosition( IDictionary<string, object> keyValues, IList<SortDescription> sortDescriptions, bool startBefore )
    {
      if( ( keyValues == null ) || ( sortDescriptions == null ) )
        return null;

      IList<object> sortValues = new List<object>();

      object value;

      foreach( var sortDesc in sortDescriptions )
      {
        if( keyValues.TryGetValue( sortDesc.PropertyName, out value ) )
          sortValues.Add( value );
      }

      var startPosition = startBefore ? Xceed.Silverlight.Data.StartPosition.Before : Xceed.Silverlight.Data.StartPosition.After;

      return new SortPosition( sortDescriptions, sortValues, startPosition );
    }

    /// <summary>
    /// Returns null for a null path or one whose last child is not a RawDataItem, which makes the
    /// constructor throw on an in-bound requirement.
    /// </summary>
    private static ItemPosition CreateItemPosition( DataPath dataPath )
    {
      if( dataPath == null )
        return null;

      var item = dataPath.LastChild as RawDataItem;

      if( item == null )
        return null;

      return new ItemPosition( dataPath );
    }

    /// <summary>
    /// Wraps the item's GetDataMemberValue as a property-name lookup delegate.
    /// </summary>
    private static Func<string, object> GetMemberValue( RawDataItem dataItem )
    {
      return new Func<string, object>( dataItem.GetDataMemberValue );
    }

    /// <summary>
    /// Same reference or two nulls give 0 and null sorts before any value, e.g. (null, 5) gives -1;
    /// only a must implement IComparable, else ArgumentException.
    /// </summary>
    private static int CompareValueHelper( object a, object b )
    {
      if( a == b )
        return 0;

      if( a == null )
        return -1;

      if( b == null )
        return 1;

      var aComparable = a as IComparable;
      if( aComparable == null )
        throw new ArgumentException( "The specified objects must implement IComparable." );

      return aComparable.CompareTo( b );
    }

    /// <summary>
    /// Walks the sorts in order and stops at the first non-zero result; negative means the item
    /// sorts before the bound. A missing key compares as 0, so bound {A=1} ties with every item
    /// whose A is 1.
    /// </summary>
    private static int CompareHelper( RawDataItem dataItem, IDictionary<string, object> keyValues, bool isRangeInclusive, IEnumerable<SortDescription> sortDescriptions )
    {
      int result = 0;
      foreach( var sortDesc in sortDescriptions )
      {
        var propName = sortDesc.PropertyName;

        object dataItemValue;
        bool dataItemValueFound = dataItem.TryGetDataMemberValue( propName, out dataItemValue );

        object rangeInfoValue;
        bool rangeInfoValueFound = keyValues.TryGetValue( propName, out rangeInfoValue );

        result = CompareValueHelper( dataItemValueFound, dataItemValue, true/* it's always inclusive for a data item */, rangeInfoValueFound, rangeInfoValue, isRangeInclusive, sortDesc );
        if( result != 0 )
          break;
      }

      return result;
    }

    /// <summary>
    /// Same walk as above for two key dictionaries; MakeStartRangeLowest uses it to order the two
    /// bounds.
    /// </summary>
    internal static int CompareHelper( IDictionary<string, object> first, bool isFirstRangeInclusive, IDictionary<string, object> second, bool isSecondRangeInclusive, IEnumerable<SortDescription> sortDescriptions )
    {
      var result = 0;
      foreach( var sortDesc in sortDescriptions )
      {
        var propName = sortDesc.PropertyName;

        object firstValue;
        bool isFirstValueFound = first.TryGetValue( propName, out firstValue );

        object secondValue;
        bool isSecondValueFound = second.TryGetValue( propName, out secondValue );

        result = CompareValueHelper( isFirstValueFound, firstValue, isFirstRangeInclusive, isSecondValueFound, secondValue, isSecondRangeInclusive, sortDesc );
        if( result != 0 )
          break;
      }

      return result;
    }

    /// <summary>
    /// Compares one sort's value from each side and flips the sign for descending sorts. When only
    /// one side has the value, the result is 0, so a bound holding a prefix of the sorts matches.
    /// When neither side has it, the result is 0. The inclusive flags are not used
    /// here.
    /// </summary>
    private static int CompareValueHelper( bool isFirstValueFound, object firstValue, bool isFirstRangeInclusive, bool isSecondValueFound, object secondValue, bool isSecondRangeInclusive, SortDescription sortDesc )
    {
      if( isFirstValueFound
      && ( isSecondValueFound ) )
      {
        // For a descending sort the raw sign is inverted, e.g. 2 against 5 gives raw -1 and
        // returns 1, so the first value sorts after the second.
        var result = DataRange.CompareValueHelper( firstValue, secondValue );
        if( result < 0 )
          return ( sortDesc.Direction == ListSortDirection.Ascending ) ? -1 : 1;
        if( result > 0 )
          return ( sortDesc.Direction == ListSortDirection.Ascending ) ? 1 : -1;

        return 0;
      }

      if( ( !isFirstValueFound && isSecondValueFound )
      || ( isFirstValueFound && ( !isSecondValueFound ) ) )
      {
        return 0;
      }

      return 0;
    }

    /// <summary>
    /// Returns the direction of the first sort whose value differs between the two bounds, or that
    /// only one bound carries; that sort decides which bound comes first. Defaults to ascending
    /// when every sort is equal or absent, e.g. sorts [A, B] with start {A=1, B=2} and end {A=1,
    /// B=5} give B's direction.
    /// </summary>
    private ListSortDirection GetSortAffectingDataRangeDirection()
    {
      foreach( var sortDesc in m_context.SortDescriptions )
      {
        var propertyName = sortDesc.PropertyName;
        object startValue = null;
        object endValue = null;
        bool isStartSortFound = false;
        bool isEndSortFound = false;

        if( m_startRange != null )
          isStartSortFound = m_startRange.TryGetValue( propertyName, out startValue );

        if( m_endRange != null )
          isEndSortFound = m_endRange.TryGetValue( propertyName, out endValue );

        // Stays true when only one bound carries the sort, which lets that sort decide.
        bool sortAffectsInitialRange = true;

        if( isStartSortFound
        && isEndSortFound )
        {
          // Values are compared by Equals, so two boxed values that are equal but distinct count
          // as the same and a later sort decides.
          sortAffectsInitialRange = !object.Equals( startValue, endValue );
        }
        else if( !isStartSortFound
        && !isEndSortFound )
        {
          // neither range boundaries contains 'currSortDesc' information
          sortAffectsInitialRange = false;
        }

        if( sortAffectsInitialRange )
          return sortDesc.Direction;
      }

      return ListSortDirection.Ascending;
    }

    /// <summary>
    /// Exchanges the key values, the position and the inclusive flag together, so each bound keeps
    /// its own three fields consistent.
    /// </summary>
    private void SwapBoundaries()
    {
      var rangeInfoTemp = m_endRange;
      var rangePosTemp = m_endRangePosition;
      var isRangeInclusiveTemp = m_isEndInclusive;

      m_endRange = m_startRange;
      m_endRangePosition = m_startRangePosition;
      m_isEndInclusive = m_isStartInclusive;

      m_startRange = rangeInfoTemp;
      m_startRangePosition = rangePosTemp;
      m_isStartInclusive = isRangeInclusiveTemp;

      // Update the position's inclusive state to match the new position of the flags.
      if( m_startRangePosition is SortPosition )
        m_startRangePosition = CreateSortPosition( m_startRange, m_context.SortDescriptions, m_isStartInclusive );

      // The end uses the inverted flag, as the factories do: an inclusive end becomes an After
      // position and an exclusive end a Before one. ItemPositions and out-of-bound positions move
      // unchanged.
      if( m_endRangePosition is SortPosition )
        m_endRangePosition = CreateSortPosition( m_endRange, m_context.SortDescriptions, !m_isEndInclusive );
    }

    /// <summary>
    /// Both bounds are first checked for unknown sorts, then for gaps in the sort order.
    /// </summary>
    private void CheckDataRangeConsistency()
    {
      this.ValidateRangeInfoSorts( m_startRange );
      this.ValidateRangeInfoSorts( m_endRange );
      this.ValidateRangeInfoPreviousSorts( m_startRange );
      this.ValidateRangeInfoPreviousSorts( m_endRange );
    }

    /// <summary>
    /// Every key must name a property of the context's sorts, or ArgumentException is thrown; an
    /// empty dictionary passes.
    /// </summary>
    private void ValidateRangeInfoSorts( IDictionary<string, object> rangeInfo )
    {
      IList<SortDescription> sortDescriptions = m_context.SortDescriptions;

      // Check if each sort info (possibly) contained inside the range
      // actually exists in m_sortDesc
      if( rangeInfo != null )
      {
        for( int i = 0; i < rangeInfo.Count; ++i )
        {
          bool isCurrsortFound = sortDescriptions.Any( x => x.PropertyName == rangeInfo.ElementAt( i ).Key );

          if( !isCurrsortFound )
            throw new ArgumentException( "The specified range info contains the value '" + rangeInfo.ElementAt( i ).Key + "', which is not a valid range sort.", "rangeInfo" );
        }
      }
    }

    /// <summary>
    /// Finds the last sort present, then requires every earlier one: with sorts [A, B, C], keys {A,
    /// C} throw for B, while {A, B} pass.
    /// </summary>
    private void ValidateRangeInfoPreviousSorts( IDictionary<string, object> rangeInfo )
    {
      IList<SortDescription> sortDescriptions = m_context.SortDescriptions;

      // Check if each sort info (possibly) contained inside the range
      // contains the correct 'previous' sort infos
      if( rangeInfo != null )
      {
        object value = null;

        for( int i = sortDescriptions.Count - 1; i >= 0; --i )
        {
          if( rangeInfo.TryGetValue( sortDescriptions[ i ].PropertyName, out value ) )
          {
            // This sort info exists in the range, now check if the previous ones
            // are also there
            for( int previous = 0; previous <= ( i - 1 ); ++previous )
            {
              if( !rangeInfo.TryGetValue( sortDescriptions[ previous ].PropertyName, out value ) )
                throw new ArgumentException( "The specified range info is missing missing the sort '" + sortDescriptions[ previous ].PropertyName + "' primary sort.", "rangeInfo" );
            }

            // No exception? Autobreak.
            break;
          }
        }
      }
    }

    [SuppressMessage( "TopDNA.DNA003", "DNA003:DoNotUseObjectParameterType:ParameterObject", Justification = "The generic Object.Equal() is called here." )]
    internal bool IsSameRange( DataRange obj )
    {
      return AreSamePositions( this.StartPosition, obj.StartPosition )
          && AreSamePositions( this.EndPosition, obj.EndPosition )
          && ( object.Equals( this.Context, obj.Context ) );
    }

    [SuppressMessage( "TopDNA.DNA003", "DNA003:DoNotUseObjectParameterType:ParameterObject", Justification = "The generic Object.Equal() is called here." )]
    private static bool AreSamePositions( SourcePosition firstPosition, SourcePosition secondPosition )
    {
      bool result = ( firstPosition == secondPosition );
      if( result )
        return result;

      var firstItem = firstPosition as ItemPosition;
      var secondItem = secondPosition as ItemPosition;

      if( ( firstItem != null ) || ( secondItem != null ) )
      {
        if( ( firstItem == null ) || ( secondItem == null ) )
          return false;

        return object.Equals( firstItem.Item, secondItem.Item );
      }

      var firstSort = firstPosition as SortPosition;
      var secondSort = secondPosition as SortPosition;

      if( ( firstSort != null ) || ( secondSort != null ) )
      {
        if( ( firstSort == null ) || ( secondSort == null ) )
          return false;

        return ( firstSort.StartPosition == secondSort.StartPosition ) &&
              ( firstSort.SortingReference.SequenceEqual( secondSort.SortingReference ) ) &&
              ( firstSort.SortValues.SequenceEqual( secondSort.SortValues ) );
      }

      // Reached only for two distinct positions that are neither item nor sort positions, where
      // result is false.
      return result;
    }

    /// <summary>
    /// sortAffectsInitialRange holds whether the deciding sort is ascending, and each branch picks
    /// its swap condition by that.
    /// </summary>
    private void MakeStartRangeLowest()
    {
      bool isStartOutOfBound = m_startRangePosition.IsOutOfBound;
      bool isEndOutOfBound = m_endRangePosition.IsOutOfBound;
      var sortDescriptions = m_context.SortDescriptions;

      bool swapBoundaries = false;
      bool sortAffectsInitialRange = ( this.AffectedSortDirection == ListSortDirection.Ascending );

      if( isStartOutOfBound && isEndOutOfBound )
      {
        // Both bounds being the same object means no swap. Otherwise, in ascending the swap
        // happens when the start is AfterLast, and in descending when it is BeforeFirst.
        if( !object.ReferenceEquals( m_startRangePosition, m_endRangePosition ) )
          swapBoundaries = ( ( sortAffectsInitialRange && m_startRangePosition.IsAfterLast ) || ( !sortAffectsInitialRange && m_startRangePosition.IsBeforeFirst ) );
      }
      else if( !isStartOutOfBound && !isEndOutOfBound )
      {
        // Both dictionaries are non-null here, by the constructor's checks. Ascending swaps when
        // the start compares after the end, e.g. start {A=9} and end {A=4} give 1 and swap;
        // descending swaps on a negative result.
        int result = DataRange.CompareHelper( m_startRange, m_isStartInclusive, m_endRange, m_isEndInclusive, sortDescriptions );
        swapBoundaries = ( ( sortAffectsInitialRange && ( result > 0 ) ) || ( !sortAffectsInitialRange && ( result < 0 ) ) );
      }
      else if( isStartOutOfBound )
      {
        swapBoundaries = ( ( sortAffectsInitialRange && m_startRangePosition.IsAfterLast ) || ( !sortAffectsInitialRange && m_startRangePosition.IsBeforeFirst ) );
      }
      else if( isEndOutOfBound )
      {
        // Mirrors the start-only case above: ascending swaps an end at BeforeFirst, descending an
        // end at AfterLast.
        swapBoundaries = ( ( sortAffectsInitialRange && m_endRangePosition.IsBeforeFirst ) || ( !sortAffectsInitialRange && m_endRangePosition.IsAfterLast ) );
      }

      if( swapBoundaries )
        this.SwapBoundaries();
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// A null path or one not ending in a RawDataItem is outside, so it is never contained.
    /// </summary>
    internal bool Contains( DataPath item )
    {
      return !this.IsOutside( item ) && !this.IsFilteredOut( item );
    }

    /// <summary>
    /// A null key dictionary leaves that side unbounded. A tie of 0 counts as outside only for an
    /// exclusive bound: with start {A=5}, an item with A=5 is outside when exclusive and inside
    /// when inclusive.
    /// </summary>
    internal bool IsOutside( DataPath item )
    {
      bool result = true;

      if( ( item != null )
      && ( item.LastChild is RawDataItem ) )
      {
        result = false;

        var rawData = ( RawDataItem )item.LastChild;
        var sortDescriptions = m_context.SortDescriptions;

        if( !result
        && ( m_startRange != null ) )
        {
          var compareResult = DataRange.CompareHelper( rawData, m_startRange, m_isStartInclusive, sortDescriptions );
          // Negative means the item sorts before the start bound.
          result = ( compareResult < 0 ) || ( ( compareResult == 0 ) && !m_isStartInclusive );
        }

        if( !result
        && ( m_endRange != null ) )
        {
          var compareResult = DataRange.CompareHelper( rawData, m_endRange, m_isEndInclusive, sortDescriptions );
          // Positive means the item sorts after the end bound.
          result = ( compareResult > 0 ) || ( ( compareResult == 0 ) && !m_isEndInclusive );
        }
      }

      return result;
    }

    /// <summary>
    /// Returns true for a null path or a non-RawDataItem leaf. With no filter defined the item is
    /// kept, and the predicate captures the context's filters the first time it is built.
    /// </summary>
    internal bool IsFilteredOut( DataPath item )
    {
      bool result = true;

      if( item != null
      && ( item.LastChild is RawDataItem ) )
      {
        result = false;

        var rawData = ( RawDataItem )item.LastChild;

        if( m_filterPredicate == null )
        {
          var localDefinedFilter = m_context.Filter;
          Func<object, bool> remoteDefinedFilter = null;

          if( m_context.FilterExpression != ( FilterExpressionBase )null )
          {
            var builder = new PredicateBuilder( m_context.FilterExpression );
            remoteDefinedFilter = builder.ToPredicate<object>( m_context.UserObjectType, null );
          }

          if( ( localDefinedFilter != null ) || ( remoteDefinedFilter != null ) )
          {
            m_filterPredicate = ( value ) =>
            {
              // The local filter receives the item's Data, while the expression predicate receives
              // the RawDataItem itself; both must pass.
              if( ( localDefinedFilter != null ) && ( !localDefinedFilter( ( ( RawDataItem )value ).Data ) ) )
                return false;

              if( ( remoteDefinedFilter != null ) && ( !remoteDefinedFilter( value ) ) )
                return false;

              return true;
            };
          }
        }

        if( m_filterPredicate != null )
          result = !m_filterPredicate( rawData );
      }

      return result;
    }

    #endregion

    #region Factory

    /// <summary>
    /// Both keys are null, so every sort is absent, the direction is ascending and no swap happens;
    /// the inclusive flags take no part in any comparison.
    /// </summary>
    internal static DataRange All( bool isSelectionRangeInclusive, DataRangeContext context )
    {
      return new DataRange( null, SourcePosition.BeforeFirst, false, null, SourcePosition.AfterLast, false, context, isSelectionRangeInclusive );
    }

    /// <summary>
    /// An inclusive start becomes a Before sort position; the end is unbounded at AfterLast.
    /// </summary>
    internal static DataRange From( bool isSelectionRangeInclusive, IDictionary<string, object> rangeStart, bool startInclusive, DataRangeContext context )
    {
      SortPosition startPosition = null;

      if( context != null )
        startPosition = CreateSortPosition( rangeStart, context.SortDescriptions, startInclusive );

      return new DataRange( rangeStart, startPosition, startInclusive, null, SourcePosition.AfterLast, false, context, isSelectionRangeInclusive );
    }

    /// <summary>
    /// Key values are taken from the item for every context sort, so later comparisons use the
    /// item's own values.
    /// </summary>
    internal static DataRange From( bool isSelectionRangeInclusive, DataPath rangeStart, bool startInclusive, DataRangeContext context )
    {
      IDictionary<string, object> keyValues = null;
      ItemPosition startPosition = CreateItemPosition( rangeStart );

      if( ( startPosition != null ) && ( context != null ) )
      {
        keyValues = ExtractValues( rangeStart, context.SortDescriptions );
      }

      return new DataRange( keyValues, startPosition, startInclusive, null, SourcePosition.AfterLast, false, context, isSelectionRangeInclusive );
    }

    /// <summary>
    /// Both bounds become sort positions; the end uses the inverted flag, so an inclusive end is an
    /// After position.
    /// </summary>
    internal static DataRange From( bool isSelectionRangeInclusive, IDictionary<string, object> rangeStart, bool startInclusive, IDictionary<string, object> rangeEnd, bool endInclusive, DataRangeContext context )
    {
      SortPosition startPosition = null;
      SortPosition endPosition = null;

      if( context != null )
      {
        var sortDescriptions = context.SortDescriptions;

        startPosition = CreateSortPosition( rangeStart, sortDescriptions, startInclusive );
        endPosition = CreateSortPosition( rangeEnd, sortDescriptions, !endInclusive );
      }

      return new DataRange( rangeStart, startPosition, startInclusive, rangeEnd, endPosition, endInclusive, context, isSelectionRangeInclusive );
    }

    /// <summary>
    /// A mixed range: the start is an item position with extracted keys and the end is a sort
    /// position.
    /// </summary>
    internal static DataRange From( bool isSelectionRangeInclusive, DataPath rangeStart, bool startInclusive, IDictionary<string, object> rangeEnd, bool endInclusive, DataRangeContext context )
    {
      IDictionary<string, object> keyValues = null;
      ItemPosition startPosition = CreateItemPosition( rangeStart );
      SortPosition endPosition = null;

      if( context != null )
      {
        var sortDescriptions = context.SortDescriptions;

        if( startPosition != null )
          keyValues = ExtractValues( rangeStart, context.SortDescriptions );

        endPosition = CreateSortPosition( rangeEnd, sortDescriptions, !endInclusive );
      }

      return new DataRange( keyValues, startPosition, startInclusive, rangeEnd, endPosition, endInclusive, context, isSelectionRangeInclusive );
    }

    /// <summary>
    /// Mirror of the previous factory: the start is a sort position and the end is an item position
    /// with extracted keys.
    /// </summary>
    internal static DataRange From( bool isSelectionRangeInclusive, IDictionary<string, object> rangeStart, bool startInclusive, DataPath rangeEnd, bool endInclusive, DataRangeContext context )
    {
      IDictionary<string, object> keyValues = null;
      SortPosition startPosition = null;
      ItemPosition endPosition = CreateItemPosition( rangeEnd );

      if( context != null )
      {
        var sortDescriptions = context.SortDescriptions;
        startPosition = CreateSortPosition( rangeStart, sortDescriptions, startInclusive );

        if( endPosition != null )
          keyValues = ExtractValues( rangeEnd, sortDescriptions );
      }

      return new DataRange( rangeStart, startPosition, startInclusive, keyValues, endPosition, endInclusive, context, isSelectionRangeInclusive );
    }

    /// <summary>
    /// When both ends are the same path, they share one ItemPosition and one key dictionary. The
    /// comparison then gives 0, so no swap happens and AreSamePositions matches them by reference.
    /// </summary>
    internal static DataRange From( bool isSelectionRangeInclusive, DataPath rangeStart, bool startInclusive, DataPath rangeEnd, bool endInclusive, DataRangeContext context )
    {
      bool isSameDataPath = ( ReferenceEquals( rangeStart, rangeEnd ) );
      IDictionary<string, object> startKeyValues = null;
      IDictionary<string, object> endKeyValues = null;
      ItemPosition startPosition = CreateItemPosition( rangeStart );
      ItemPosition endPosition;

      if( isSameDataPath )
        endPosition = startPosition;
      else
        endPosition = CreateItemPosition( rangeEnd );

      if( context != null )
      {
        var sortDescriptions = context.SortDescriptions;

        if( startPosition != null )
          startKeyValues = ExtractValues( rangeStart, sortDescriptions );

        if( endPosition != null )
        {
          if( isSameDataPath )
          {
            endKeyValues = startKeyValues;
          }
          else
          {
            endKeyValues = ExtractValues( rangeEnd, sortDescriptions );
          }
        }
      }

      return new DataRange( startKeyValues, startPosition, startInclusive, endKeyValues, endPosition, endInclusive, context, isSelectionRangeInclusive );
    }

    /// <summary>
    /// The start is unbounded at BeforeFirst with no keys, so the end's keys alone decide
    /// AffectedSortDirection.
    /// </summary>
    internal static DataRange To( bool isSelectionRangeInclusive, IDictionary<string, object> rangeEnd, bool endInclusive, DataRangeContext context )
    {
      SortPosition endPosition = null;

      if( context != null )
        endPosition = CreateSortPosition( rangeEnd, context.SortDescriptions, !endInclusive );

      return new DataRange( null, SourcePosition.BeforeFirst, false, rangeEnd, endPosition, endInclusive, context, isSelectionRangeInclusive );
    }

    /// <summary>
    /// Same as the dictionary overload, except that the end keys come from the item, and only when
    /// the path ends in a RawDataItem.
    /// </summary>
    internal static DataRange To( bool isSelectionRangeInclusive, DataPath rangeEnd, bool endInclusive, DataRangeContext context )
    {
      IDictionary<string, object> keyValues = null;
      ItemPosition endPosition = CreateItemPosition( rangeEnd );

      if( ( endPosition != null ) && ( context != null ) )
      {
        keyValues = ExtractValues( rangeEnd, context.SortDescriptions );
      }

      return new DataRange( null, SourcePosition.BeforeFirst, false, keyValues, endPosition, endInclusive, context, isSelectionRangeInclusive );
    }

    #endregion
  }
}
