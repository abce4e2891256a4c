using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Xceed.Silverlight.Data
{
	#region GroupDataRangeEnumerator Class

	/// <summary>
	/// Implementation of the <see cref="IDataRangeEnumerator"/> using a <see cref="GroupArrangement"/>.
	/// </summary>
	internal class GroupDataRangeEnumerator : DataRangeEnumeratorBase
	{
		#region Members

		private IAsyncEnumerator<DataPath> m_enumerator;
		private SourcePosition m_currentPosition = SourcePosition.BeforeFirst;
		private bool m_disposed;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="GroupDataRangeEnumerator"/> class using a enumerator and a HandlerStack.
		/// </summary>
		/// <param name="ranges">A collection of ranges.</param>
		/// <param name="groupDescriptions">The collection of <see cref="GroupDescription"/>.</param>
		/// <param name="sortDescriptions">The collection of <see cref="SortDescription"/>.</param>
		/// <param name="primaryKeys">The collection of primary key<see cref="SortDescription"/>.</param>
		/// <param name="userObjectType">The data item type of the source.</param>
		/// <param name="getUserObjectMemberType">A delegate to get the <see cref="Type"/> of a data item's member.</param>
		/// <param name="enumeratorCreator">A method which will create the actual enumerator.</param>
		internal GroupDataRangeEnumerator( IEnumerable<DataRange> ranges, IEnumerable<GroupDescription> groupDescriptions, IEnumerable<SortDescription> sortDescriptions, IEnumerable<SortDescription> primaryKeys, Type userObjectType, Func<string, Type> getUserObjectMemberType, Func<GroupHandler, SortingHandler, FilteringHandler, IAsyncEnumerator<DataPath>> enumeratorCreator )
		{
			if( enumeratorCreator == null )
				throw new ArgumentNullException( "enumeratorCreator" );
			if( userObjectType == null )
				throw new ArgumentNullException( "userObjectType" );
			if( getUserObjectMemberType == null )
				throw new ArgumentNullException( "getUserObjectMemberType" );

			// With no ranges, no enumerator is created, and HasMore stays false, so the
			// enumeration is empty.
			if( ranges != null && ranges.Any() )
			{
				//solve local
				var groupHandler = new GroupHandler();
				// Counts are not needed just to walk the selected items, so they are skipped.
				groupHandler.GroupCountPolicy = GroupCountPolicy.DoNotHandleCounts;
				AddRange( groupHandler.GroupDescriptions, groupDescriptions );

				var sortingHandler = new SortingHandler();
				AddRange( sortingHandler.SortDescriptions, sortDescriptions );

				var filteringHandler = new FilteringHandler();
				// Both the expression and the item predicate are set, so the source can filter
				// remotely or locally.
				filteringHandler.FilterExpression = CreateFilter( ranges, primaryKeys );
				filteringHandler.FilterDataItem = CreateFilterPredicate( ranges, primaryKeys, userObjectType, getUserObjectMemberType );

				//solve recursively
				m_enumerator = enumeratorCreator( groupHandler, sortingHandler, filteringHandler );
			}
		}

		#endregion //Constructors

		#region HasMore Property

		protected override bool HasMore
		{
			get
			{
				// This is false once disposed, after the last item, or when there were no ranges.
				return !m_disposed && !m_currentPosition.IsAfterLast && m_enumerator != null;
			}
		}

		#endregion

		#region IDataRangeEnumerator Members

		/// <summary>
		/// Reset this enumerator to its initial state.
		/// </summary>
		public override void Reset()
		{
			CheckState();
			m_currentPosition = SourcePosition.BeforeFirst;
		}

		#endregion

		#region Dispose Method

		/// <summary>
		/// Releases the resources of this <see cref="GroupDataRangeEnumerator"/>.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
			if( m_enumerator != null )
			{
				m_enumerator.Dispose();
				m_enumerator = null;
			}

			// Setting the position to after-last makes HasMore false even before the disposed flag
			// is read.
			m_currentPosition = SourcePosition.AfterLast;
			m_disposed = true;
		}

		#endregion //Dispose Method

		#region Range Support

		protected override IAsyncResult BeginGetNextCore( AsyncCallback callback, object state )
		{
			// Each call jumps from the last position, moves one item and fetches one, so the walk
			// goes forward one item at a time.
			var parameters = new JumpMoveAndFetchParameters( m_currentPosition, 1, 1 );
			return m_enumerator.BeginJumpMoveAndFetch( parameters, callback, state );
		}

		protected override GetNextResult EndGetNextCore( IAsyncResult asyncResult  )
		{
			// Disposal may happen while an asynchronous fetch is pending. The result is then
			// dropped and an empty one is returned.
			if( m_disposed )
				return new GetNextResult();

			JumpMoveAndFetchResult<DataPath> result = m_enumerator.EndJumpMoveAndFetch( (JumpMoveAndFetchAsyncResult) asyncResult );

			// The end position is stored before HasMore is checked, because HasMore reads it to
			// detect the end.
			m_currentPosition = result.EndPositionObject;

			bool hasMore = HasMore;
			DataPath item;
			if( hasMore == true )
			{
				item = GetFirst( result.FetchedItems );
			}
			else
			{
				item = null;
				// The position is forced to after-last so that later calls stop even when the
				// enumerator reported no end.
				m_currentPosition = SourcePosition.AfterLast;
			}
			return new GetNextResult( hasMore, item, true );
		}


		private static FilterExpressionBase CreateFilter( IEnumerable<DataRange> ranges, IEnumerable<SortDescription> primaryKeys )
		{
			FilterExpressionBase parentFilter = null;

			foreach( var range in ranges )
			{
				var rangeFilter = CreateRangeFilter( range, primaryKeys );
				if( rangeFilter != null )
				{
					if( parentFilter != null )
					{
						// Inclusive ranges widen the result with OR and exclusive ranges carve it
						// out with AND NOT. Order matters: an exclusive range removes items only
						// from the ranges before it.
						if( range.IsSelectionRangeInclusive )
						{
							parentFilter = new OrFilterExpression( parentFilter, rangeFilter );
						}
						else
						{
							parentFilter = new AndFilterExpression( parentFilter, new NotFilterExpression( rangeFilter ) );
						}
					}
					else
					{
						// When the first range is exclusive, the result starts as "everything
						// except that range".
						parentFilter = range.IsSelectionRangeInclusive ? rangeFilter : new NotFilterExpression( rangeFilter );
					}
				}
			}

			// This is null when no range produced a filter, which leaves the source unfiltered.
			return parentFilter;
		}

		private static Predicate<RawDataItem> CreateFilterPredicate( IEnumerable<DataRange> ranges, IEnumerable<SortDescription> primaryKeys, Type userObjectType, Func<string, Type> getUserObjectMemberType )
		{
			Predicate<RawDataItem> filterPredicate = null;

			foreach( var range in ranges )
			{
				var rangePredicate = default( Predicate<RawDataItem> );

				Predicate<RawDataItem> dataRangeFilter = null;
				if( range.Context.Filter != null )
				{
					var dataRangeFilterPredicate = range.Context.Filter;
					// The context's own item predicate is tested on the wrapped user object, not
					// on the raw item.
					dataRangeFilter = ( dataItem ) => dataRangeFilterPredicate( dataItem.Data );
				}

				Predicate<RawDataItem> dataRangeFilterExpression = null;
				var filterExpression = CreateRangeFilter( range, primaryKeys );
				if( filterExpression != null )
				{
					PredicateBuilder predicateBuilder = new PredicateBuilder( filterExpression );
					var dataItemPredicate = predicateBuilder.ToPredicate<object>( userObjectType, getUserObjectMemberType );
					// This compiles the same range expression that the source filter uses into an
					// in-memory test on the item.
					dataRangeFilterExpression = ( dataItem ) => dataItemPredicate( dataItem );
				}

				if( dataRangeFilter != null && dataRangeFilterExpression != null )
				{
					if( rangePredicate == null )
						rangePredicate = ( dataItem ) => dataRangeFilter( dataItem ) && dataRangeFilterExpression( dataItem );
				}
				else if( dataRangeFilter != null )
				{
					rangePredicate = dataRangeFilter;
				}
				else
				{
					rangePredicate = dataRangeFilterExpression;
				}

				if( rangePredicate != null )
				{
					if( filterPredicate != null )
					{
						var oldPredicate = filterPredicate;
						// Ranges are joined with OR here, with no regard to exclusiveness, so this
						// test can be wider than the expression filter.
						filterPredicate = ( dataItem ) => oldPredicate( dataItem ) || rangePredicate( dataItem );
					}
					else
					{
						filterPredicate = rangePredicate;
					}
				}
				else
				{
					// If one range yields no test, the whole predicate becomes null and no
					// item-level filtering is done.
					return null;
				}
			}

			return filterPredicate;
		}

		private static void AddRange<T>( ICollection<T> collection, IEnumerable<T> values )
		{
			foreach( var value in values )
			{
				collection.Add( value );
			}
		}

		private static T GetFirst<T>( IEnumerable<T> enumerable )
		{
			// A null fetch result is treated as no item.
			if( enumerable == null )
				return default( T );

			return enumerable.FirstOrDefault();
		}

		/// <summary>
		/// Creates the filter expression for the retrieval of a range of data.
		/// </summary>
		/// <param name="range">The range of data to retrieve.</param>
		/// <param name="primaryKeys">The collection of primary key <see cref="SortDescription"/>.</param>
		/// <returns>The filter expression of the range.</returns>
		private static FilterExpressionBase CreateRangeFilter( DataRange range, IEnumerable<SortDescription> primaryKeys )
		{
			// A little harder case as we are constrained by columns, not rows to be fetched
			var narrowRangeWhere = CreateNarrowRangeFilter( range, primaryKeys );
			if( narrowRangeWhere != null )
				return narrowRangeWhere;

			// The start bound uses the data direction and the end bound uses its inverse. Together
			// they describe the span between the two positions.
			bool dataDescending = range.AffectedSortDirection == ListSortDirection.Descending;
			IList<SortDescription> startSorting = null;
			IList<object> startSortValues = null;
			bool exclusiveSortingStart = true;

			if( range.StartPosition is SortPosition )
			{
				var startPosition = (SortPosition) range.StartPosition;
				startSorting = startPosition.SortingReference;
				startSortValues = startPosition.SortValues;
				// A sort position placed before its values leaves the start exclusive, and any
				// other placement includes it.
				exclusiveSortingStart = startPosition.StartPosition == StartPosition.Before;
			}
			else if( range.StartPosition is ItemPosition )
			{
				var itemPosition = (ItemPosition) range.StartPosition;
				// An item position holds a DataPath, and its last child is the data item. Its
				// values for the context sorts become the bound.
				var dataItem = (RawDataItem) ( (DataPath) ( itemPosition.Item ) ).LastChild;

				startSorting = range.Context.SortDescriptions;
				startSortValues = new List<object>();

				exclusiveSortingStart = range.IsStartPositionInclusive;

				foreach( var sort in startSorting )
				{
					startSortValues.Add( dataItem.GetDataMemberValue( sort.PropertyName ) );
				}
			}

			FilterExpressionBase wherePrefix = null;
			if( startSortValues != null && startSortValues.Count > 0 )
				wherePrefix = NavigationFilterUtils.CreateFilterExpression( startSorting, startSortValues, dataDescending, exclusiveSortingStart );


			IList<SortDescription> endSorting = null;
			IList<object> endSortValues = null;
			bool exclusiveSortingEnd = true;

			if( range.EndPosition is SortPosition )
			{
				var endPosition = (SortPosition) range.EndPosition;
				endSorting = endPosition.SortingReference;
				endSortValues = endPosition.SortValues;
				// The end is exclusive only when the position is placed after its values,
				// mirroring the start.
				exclusiveSortingEnd = endPosition.StartPosition == StartPosition.After;
			}
			else if( range.EndPosition is ItemPosition )
			{
				var itemPosition = (ItemPosition) range.EndPosition;
				var dataItem = (RawDataItem) ( (DataPath) ( itemPosition.Item ) ).LastChild;

				endSorting = range.Context.SortDescriptions;
				endSortValues = new List<object>();

				exclusiveSortingEnd = range.IsEndPositionInclusive;

				foreach( var sort in endSorting )
				{
					endSortValues.Add( dataItem.GetDataMemberValue( sort.PropertyName ) );
				}
			}

			FilterExpressionBase whereSuffix = null;
			if( endSortValues != null && endSortValues.Count > 0 )
				whereSuffix = NavigationFilterUtils.CreateFilterExpression( endSorting, endSortValues, !dataDescending, exclusiveSortingEnd );

			FilterExpressionBase whereClause;
			if( wherePrefix != null && whereSuffix != null )
				whereClause = new AndFilterExpression( wherePrefix, whereSuffix );
			else if( wherePrefix != null )
				whereClause = wherePrefix;
			else
				whereClause = whereSuffix;

			// Global context filter
			var contextFilter = range.Context.FilterExpression;
			if( contextFilter != null )
			{
				if( whereClause != null )
				{
					// The context filter is always combined with AND, so the range never reaches
					// outside the view's own filter.
					whereClause = new AndFilterExpression( contextFilter, whereClause );
				}
				else
				{
					whereClause = contextFilter;
				}
			}

			return whereClause;
		}

		private static FilterExpressionBase CreateNarrowRangeFilter( DataRange range, IEnumerable<SortDescription> primaryKeys )
		{
			var startPosition = range.StartPosition as SortPosition;
			var endPosition = range.EndPosition as SortPosition;

			// It's only a narrow range if the start and end are sorted exactly the same
			if( ( startPosition == null ) || ( endPosition == null ) || ( !startPosition.SortingReference.SequenceEqual( endPosition.SortingReference ) ) )
			{
				return null;
			}

			// The set of key names decides which common sorts are keys and whether all of them
			// were reached.
			var keyPropertyName = new HashSet<string>( primaryKeys.Select( primaryKey => primaryKey.PropertyName ).Distinct() );

			// Each entry pairs one sort with its start and end values and whether it is a primary
			// key. Zip stops at the shortest list, so any extra values beyond the shared length
			// are left for the tail clauses below.
			var rangeInfo = startPosition.SortingReference.Zip( startPosition.SortValues, ( sort, value ) => new { Sort = sort, StartValue = value, IsKey = keyPropertyName.Contains( sort.PropertyName ) } ).Zip( endPosition.SortValues, ( info, value ) => new { info.Sort, info.StartValue, EndValue = value, info.IsKey } ).ToList();


			// The common prefix is the run of leading sorts whose start and end values are equal.
			// For example, start (Smith, Bob) and end (Smith, Tom) give a prefix of LastName only.
			var commonSorting = rangeInfo.TakeWhile( info => object.Equals( info.StartValue, info.EndValue ) ).Select( info => new { info.Sort, info.StartValue, info.IsKey } ).ToList();
			// With no shared leading value, nothing narrows the range, so the general path is
			// used.
			if( !commonSorting.Any() )
				return null;

			// Don't filter by common sort descriptions that point to the same data
			// E.g. @sorting="LastName, Last Name, FirstName" is really just @sorting="LastName", and if narrowing to a range there, 
			// you need to be able to only filter by LastName, not LastName and then the identical Last Name
			// 
			// If all common sorts are keys, appear in the same order, and moving in the same direction, then only need one item per key.  
			// E.g. if server is sorting by LastName=Smith, Name=Bob, OrderCount=3 and client is sorting LastName, Name ascending, only need one item 
			// for proper ordering in worst case because the server is already sorted at least at low as level that client wants to display.
			//
			// WM490636
			bool allCommonKeysSorted = !rangeInfo.Skip( commonSorting.Count ).Where( info => info.IsKey ).Any() && ( commonSorting.Where( info => info.IsKey ).Select( info => info.Sort.PropertyName ).Distinct().Count() == keyPropertyName.Count() );
			// When every key is in the common prefix and no key follows it, equality on the keys
			// alone pins the rows. Otherwise every common sort becomes an equality clause.
			var commonSortsToExclude = allCommonKeysSorted ? commonSorting.Where( info => info.IsKey ) : commonSorting;

			FilterExpressionBase whereClause = null;
			foreach( var sort in commonSortsToExclude )
			{
				var subClause = new FilterExpression( sort.Sort.PropertyName, FilterOperator.Equal, sort.StartValue );

				if( whereClause != null )
				{
					whereClause = new AndFilterExpression( whereClause, subClause );
				}
				else
				{
					whereClause = subClause;
				}
			}

			// When the keys alone do not pin the rows, the sorts after the common prefix still
			// have to bound the range from both ends.
			if( !allCommonKeysSorted )
			{
				var startPrefixSorts = rangeInfo.Skip( commonSorting.Count );
				if( startPrefixSorts.Any() )
				{
					var startSorting = startPrefixSorts.Select( info => info.Sort ).ToList();
					var startSortValues = startPrefixSorts.Select( info => info.StartValue ).ToList();
					var dataDescending = range.AffectedSortDirection == ListSortDirection.Descending;
					var wherePrefix = NavigationFilterUtils.CreateFilterExpression( startSorting, startSortValues, dataDescending, startPosition.StartPosition == StartPosition.Before );

					var endSorting = startPrefixSorts.Select( info => info.Sort ).ToList();
					var endSortValues = startPrefixSorts.Select( info => info.EndValue ).ToList();
					// This value is passed as the direction flag, not as an exclusivity flag. It
					// is the inverse of the data direction, so the end bound faces the opposite
					// way from the start bound.
					var exclusiveSortingEnd = !( range.AffectedSortDirection == ListSortDirection.Descending );
					var whereSuffix = NavigationFilterUtils.CreateFilterExpression( endSorting, endSortValues, exclusiveSortingEnd, endPosition.StartPosition == StartPosition.After );

					whereClause = new AndFilterExpression( whereClause, wherePrefix, whereSuffix );
				}

				// Use the tail of the sort as if they were (logically) differnt sorts, starting in range
				var startTailSortValues = startPosition.SortValues.Skip( rangeInfo.Count() );
				if( startTailSortValues.Count() > 0 )
				{
					var startTailSorts = startPosition.SortingReference.Skip( rangeInfo.Count() ).ToList();
					var startTailSortValueList = startTailSortValues.ToList();
					var dataDescending = range.AffectedSortDirection == ListSortDirection.Descending;
					var tailWhereSuffix = NavigationFilterUtils.CreateFilterExpression( startTailSorts, startTailSortValueList, dataDescending, startPosition.StartPosition == StartPosition.Before );
					whereClause = new AndFilterExpression( whereClause, tailWhereSuffix );
				}

				// Use the tail of the sort as if they were (logically) differnt sorts, ending in range
				var endTailSortValues = endPosition.SortValues.Skip( rangeInfo.Count() );
				if( endTailSortValues.Count() > 0 )
				{
					var endTailSorts = endPosition.SortingReference.Skip( rangeInfo.Count() ).ToList();
					var endTailSortValueList = endTailSortValues.ToList();
					var dataDescending = range.AffectedSortDirection == ListSortDirection.Descending;
					var tailWhereSuffix = NavigationFilterUtils.CreateFilterExpression( endTailSorts, endTailSortValueList, !dataDescending, endPosition.StartPosition == StartPosition.After );
					whereClause = new AndFilterExpression( whereClause, tailWhereSuffix );
				}
			}

			return whereClause;
		}


		#endregion

	}

	#endregion //GroupDataRangeEnumerator Class
}
