/*
 * Adapts a subclass that supplies only a total count and paged item ranges to the synchronous
 * query interface of SyncIndexDataSourceProvider. The constructor checks which optional hooks
 * (filtered count, group counts, stats, find) the runtime type implements, and turns the answers
 * into the Can* flags. Each sealed Execute*Query method unpacks its query parameters and calls the
 * matching hook. Filter-group queries first pair the group's values with the sort property names.
 * A hook that was never overridden throws NotSupportedException, so callers are expected to
 * consult the Can* flags first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Subclasses must supply Count and both GetRange overloads; every other hook is optional and
	/// is detected by reflection rather than declared.
	/// </summary>
	public abstract class SimpleSyncIndexDataSourceProvider : SyncIndexDataSourceProvider
	{
		/// <summary>
		/// Capability flags written once by InitializeFeatures during construction and only read
		/// afterwards by the Can* properties.
		/// </summary>
		private bool m_canFilterGroup;
		private bool m_canFind;
		private bool m_canGroupCount;
		private bool m_canCalculateStats;

		protected abstract long Count { get; }

		/// <summary>
		/// Unsorted paging: index is the number of items to skip, and count is Int32.MaxValue when
		/// no Take was given, so implementations must stop at the end of the data.
		/// </summary>
		protected abstract IEnumerable GetRange( long index, int count );
		protected abstract IEnumerable GetRange( IEnumerable<SortDescription> sortOrder, long index, int count );
		
		protected SimpleSyncIndexDataSourceProvider()
		{
			// GetType in a base constructor already returns the subclass's runtime type, so
			// detection sees the subclass's overrides before any of the subclass's own constructor
			// code runs.
			InitializeFeatures();
		}

		public override bool CanFilterGroup
		{
			get
			{
				return m_canFilterGroup;
			}
		}

		public override bool CanFind
		{
			get
			{
				return m_canFind;
			}
		}

		public override bool CanGroupCount
		{
			get
			{
				return m_canGroupCount;
			}
		}

		public override bool CanCalculateStats
		{
			get
			{
				return m_canCalculateStats;
			}
		}

		/// <summary>
		/// The base versions of the optional hooks throw NotSupportedException; InitializeFeatures
		/// checks whether the runtime type implements each of them, so overriding one is what turns
		/// its feature on.
		/// </summary>
		protected virtual long GetCount( IEnumerable<FieldValue> fieldValues )
		{
			throw new NotSupportedException();
		}

		protected virtual IEnumerable<long> GetGroupCount( IEnumerable<SortDescription> sortOrder, long index, int count )
		{
			throw new NotSupportedException();
		}

		protected virtual IEnumerable<long> GetGroupCount( IEnumerable<SortDescription> sortOrder, IEnumerable<FieldValue> fieldValues, long index, int count )
		{
			throw new NotSupportedException();
		}

		protected virtual StatResult GetStatResult( StatFunction statFunction )
		{
			throw new NotSupportedException();
		}

		protected virtual StatResult GetStatResult( StatFunction statFunction, IEnumerable<FieldValue> fieldValues )
		{
			throw new NotSupportedException();
		}

		protected virtual FindResult Find( IEnumerable<SortDescription> sortOrder, IEnumerable<FindValue> fieldValues, FindPosition position )
		{
			throw new NotSupportedException();
		}

		protected sealed override CountQueryResult ExecuteCountQuery( CountQueryParameters queryParameters )
		{
			long result;

			// With a filter group, the group's values are paired with sort property names and the
			// filtered count hook is used; otherwise the plain Count is returned.
			if( queryParameters.FilterGroup != null )
			{
				IEnumerable<FieldValue> fieldValues = GetFieldValues( queryParameters.Sort.SortDescriptions, queryParameters.FilterGroup.Values ).ToList();

				result = GetCount( fieldValues );
			}
			else
			{
				result = this.Count;
			}

			return new CountQueryResult( result );
		}

		protected sealed override DataQueryResult ExecuteDataQuery( DataQueryParameters queryParameters )
		{
			IEnumerable<SortDescription> sortOrder = (queryParameters.Sort != null ? queryParameters.Sort.SortDescriptions : null);
			// A missing Skip means start at 0; a missing Take becomes Int32.MaxValue, meaning the
			// rest of the data.
			long index = (queryParameters.Skip != null ? queryParameters.Skip.Count : 0L);
			int count = (queryParameters.Take != null ? queryParameters.Take.Count : Int32.MaxValue);

			IEnumerable items;

			if( sortOrder != null )
			{
				items = GetRange( sortOrder, index, count );
			}
			else
			{
				items = GetRange( index, count );
			}

			// The total count is always the unfiltered Count, whatever page was requested.
			long totalCount = this.Count;

			return new DataQueryResult( items, null, totalCount );
		}

		protected sealed override FindQueryResult ExecuteFindQuery( FindQueryParameters queryParameters )
		{
			IEnumerable<SortDescription> sortOrder = queryParameters.Sort.SortDescriptions;
			IEnumerable<FindValue> fieldValues = queryParameters.Find.Values;
			FindPosition position = queryParameters.Find.Position;

			FindResult result = Find( sortOrder, fieldValues, position );

			return new FindQueryResult( result );
		}

		protected sealed override GroupCountQueryResult ExecuteGroupCountQuery( GroupCountQueryParameters queryParameters )
		{
			IEnumerable<SortDescription> sortOrder = queryParameters.Sort.SortDescriptions;
			IEnumerable<long> groupCounts;

			long index = ( queryParameters.Skip != null ? queryParameters.Skip.Count : 0L );
			int count = queryParameters.Take.Count;

			if( queryParameters.FilterGroup != null )
			{
				IEnumerable<FieldValue> fieldValues = GetFieldValues( queryParameters.Sort.SortDescriptions, queryParameters.FilterGroup.Values ).ToList();

				groupCounts = GetGroupCount( sortOrder, fieldValues, index, count );
			}
			else
			{
				groupCounts = GetGroupCount( sortOrder, index, count );
			}

			return new GroupCountQueryResult( groupCounts );
		}

		protected sealed override StatQueryResult ExecuteStatQuery( StatQueryParameters queryParameters )
		{
			StatFunction statFunction = queryParameters.Function.StatFunction;
			StatResult result;

			if( queryParameters.FilterGroup != null )
			{
				IEnumerable<FieldValue> fieldValues = GetFieldValues( queryParameters.Sort.SortDescriptions, queryParameters.FilterGroup.Values ).ToList();

				result = GetStatResult( statFunction, fieldValues );
			}
			else
			{
				result = GetStatResult( statFunction );
			}

			return new StatQueryResult( result );
		}

		private IEnumerable<FieldValue> GetFieldValues( IEnumerable<SortDescription> sortOrder, IEnumerable<FilterGroupValue> values )
		{
			// Zip pairs the i-th sort description with the i-th group value and stops at the
			// shorter sequence: sort order Country, City with values "CA" yields a single
			// FieldValue(Country, "CA").
			return sortOrder.Zip( values, ( sort, value ) => new FieldValue( sort.PropertyName, value.Value ) );
		}

		private void InitializeFeatures()
		{
			Type type = GetType();

			//Can we get the count?
			var hasGetCountImplemented = DataUtils.IsMethodImplemented(
				DataUtils.GetMethodDefinition<IEnumerable<FieldValue>, long>( fieldValues => this.GetCount( fieldValues ) ),
				type );

			//Can we get the group count?
			var hasGetGroupCountImplemented = DataUtils.IsMethodImplemented(
				DataUtils.GetMethodDefinition<IEnumerable<SortDescription>, long, int, IEnumerable<long>>( ( sortOrder, index, count ) => this.GetGroupCount( sortOrder, index, count ) ),
				type );

			//Can we get the group count with a group filter?
			var hasGetGroupCountWithFilterGroupImplemented = DataUtils.IsMethodImplemented(
				DataUtils.GetMethodDefinition<IEnumerable<SortDescription>, IEnumerable<FieldValue>, long, int, IEnumerable<long>>( ( sortOrder, fieldValues, index, count ) => this.GetGroupCount( sortOrder, fieldValues, index, count ) ),
				type );

			//Can we get the stat result?
			var hasGetStatResultImplemented = DataUtils.IsMethodImplemented(
				DataUtils.GetMethodDefinition<StatFunction, StatResult>( statFunction => this.GetStatResult( statFunction ) ),
				type );

			//Can we get the stat result with a group filter?
			var hasGetStatResultWithFilterGroupImplemented = DataUtils.IsMethodImplemented(
				DataUtils.GetMethodDefinition<StatFunction, IEnumerable<FieldValue>, StatResult>( ( statFunction, fieldValues ) => this.GetStatResult( statFunction, fieldValues ) ),
				type );

			//Can we find?
			var hasFind = DataUtils.IsMethodImplemented(
				DataUtils.GetMethodDefinition<IEnumerable<SortDescription>, IEnumerable<FindValue>, FindPosition, FindResult>( ( sortOrder, findValues, position ) => this.Find( sortOrder, findValues, position ) ),
				type );

			m_canFind = hasFind;
			// Group counting is only advertised when Find is also implemented, even if
			// GetGroupCount is overridden.
			m_canGroupCount = ( ( hasFind == false ) ? false : hasGetGroupCountImplemented );
			m_canCalculateStats = hasGetStatResultImplemented;
			// Filter groups need the filtered count, plus the filtered variant of every other
			// feature that is on. For example, overriding GetCount(fieldValues), Find and the
			// unfiltered GetGroupCount, but not the filtered one, leaves CanGroupCount true and
			// CanFilterGroup false.
			m_canFilterGroup = ( hasGetCountImplemented == true )
				&& ( ( m_canGroupCount == false ) || ( hasGetGroupCountWithFilterGroupImplemented == true ) )
				&& ( ( m_canCalculateStats == true ) ? hasGetStatResultWithFilterGroupImplemented : true );
		}
	}
}
