/*
 * Builds filter expressions that pick the items before or after a given set of sort values, and
 * checks whether a provider can evaluate such filters. IsSupported needs a filtering provider, at
 * least one property, and each distinct member type supporting all five comparison operators. The
 * four-argument CreateFilterExpression ORs one term per key: earlier keys must be equal, and that
 * term's key is compared strictly, or inclusively on the last key when requested. The two-argument
 * overload ANDs equality on every key. Both use the private helper to turn a direction into one
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Xceed.Silverlight.Data
{
	internal static class NavigationFilterUtils
    {
		internal static bool IsSupported( DataSourceProvider provider, IEnumerable<SortDescription> sortOrder )
        {
			if( sortOrder == null )
				throw new ArgumentNullException( "sortOrder" );

 	        // Null is rejected here because the projection is lazy and would otherwise fail later,
 	        // inside the other overload.
 	        return IsSupported( provider, from sd in sortOrder select sd.PropertyName );
        }

        internal static bool IsSupported( DataSourceProvider provider, IEnumerable<string> propertiesNames )
        {
			if( provider == null )
				throw new ArgumentNullException( "provider" );

			if( propertiesNames == null )
				throw new ArgumentNullException( "propertiesNames" );

			if( !provider.CanFilter )
				return false;
 
			// An empty property list is reported as unsupported rather than trivially supported.
			if( !propertiesNames.Any() )
                return false;

            // The navigation can use filtering only if all the property types are supported and all the member types support
            // the navigation operators.
            IEnumerable<FilterOperator> navigationOperators = new FilterOperator[]
                {
                    FilterOperator.Equal,
                    FilterOperator.GreaterThan,
                    FilterOperator.GreaterThanOrEqual,
                    FilterOperator.LessThan, 
                    FilterOperator.LessThanOrEqual, 
                };

			var propertyTypes = from propertyName in propertiesNames select provider.GetElementMemberType( propertyName );
			// Distinct ensures each member type's operator list is queried only once.
			var distinctPropertyTypes = propertyTypes.Distinct();
			// Intersect keeps the order of navigationOperators, so SequenceEqual is true only when
			// the type supports all five operators.
			var isAllSupported = distinctPropertyTypes.Select(memberType => new { memberType = memberType, supportedOperators = provider.SupportedFilterOperators( memberType ) } )
				.Select( a => new { a, matchingOperators = navigationOperators.Intersect( a.supportedOperators ) } )
				.Select( result => result.matchingOperators.SequenceEqual( navigationOperators ) )
				.All( result => result );

			return isAllSupported;
        }



		internal static FilterExpressionBase CreateFilterExpression( 
			IList<SortDescription> sorting, IList<object> sortValues )
		{
			if( sorting == null )
				throw new ArgumentNullException( "sorting" );

			if( sortValues == null )
				throw new ArgumentNullException( "sortValues" );

			// Each sort description pairs with the value at the same index.
			if( sorting.Count != sortValues.Count )
				throw new ArgumentException( "The specified sort-description count must match the sort-value count.", "sorting" );

			FilterExpressionBase filter = null;

			for( int i = 0; i < sorting.Count; i++ )
			{
				// SortDirection.None makes the helper emit Equal, so the includeValue argument has
				// no effect here.
				var localFilter = CreateFilterExpression( sorting[i].PropertyName, SortDirection.None, sortValues[i], true );
				if( filter != null )
					filter = new AndFilterExpression( filter, localFilter );
				else
					filter = localFilter;
			}

			// Null when sorting is empty.
			return filter;
		}

		internal static FilterExpressionBase CreateFilterExpression(
			IList<SortDescription> sorting, IList<object> sortValues, bool reverseDirection, bool includeValue )
		{   
			if( sorting == null )
				throw new ArgumentNullException( "sorting" );

			if( sortValues == null )
				throw new ArgumentNullException( "sortValues" );

			FilterExpressionBase finalFilter = null;

			// The loop is driven by the value count alone, so sorting must hold at least that many
			// descriptions.
			int valueCount = sortValues.Count;

			if( valueCount >= 1 )
			{
				bool singleSort = ( valueCount == 1 );

				OrFilterExpression orFilter = new OrFilterExpression();

				FilterExpressionBase localFilter = null;

				for( int i = 0; i < valueCount; i++ )
				{
					if( i == 0 )
					{
						var sd = sorting[i];
						// The XOR flips the direction: Ascending with reverseDirection becomes
						// Descending, producing a less-than comparison.
						var direction = ( ( sd.Direction == ListSortDirection.Ascending ) ^ reverseDirection ) ? SortDirection.Ascending : SortDirection.Descending;

						// With a single key this is the only term, so it alone honours
						// includeValue.
						localFilter = CreateFilterExpression( sd.PropertyName, direction, sortValues[i], 
							singleSort ? includeValue : false );
					}
					else
					{
						var andFilter = new AndFilterExpression();

						var lastStep = ( i == valueCount - 1 );

						// Example: keys A and B, both ascending, values a and b, no reversal,
						// includeValue true gives (A > a) OR (A == a AND B >= b).
						for( int k = 0; k <= i; k++ )
						{
							var criticalStep = ( k == i );

							var includeValueLocal = lastStep ? criticalStep : false;

							var sd = sorting[k];
							var direction = SortDirection.None;
							if( criticalStep )
								direction = ( sd.Direction == ListSortDirection.Ascending ) ^ reverseDirection ? SortDirection.Ascending : SortDirection.Descending;

							var andExpr = CreateFilterExpression( sd.PropertyName, direction, sortValues[k], 
								includeValueLocal ? includeValue : false );
							andFilter.Add( andExpr );
						}

						localFilter = andFilter;
					}

					orFilter.Add( localFilter );
				}

				// A single key returns its comparison directly instead of a one-term OR.
				finalFilter = singleSort ? localFilter : orFilter;
			}

			// Null when sortValues is empty.
			return finalFilter;
		}

		private static FilterExpression CreateFilterExpression( string propertyName, SortDirection sortDirection, object constantValue, bool includeValue )
		{
			FilterOperator filterOperator = FilterOperator.Equal;
			// Ascending maps to greater-than and descending to less-than, each becoming inclusive
			// when includeValue is set.
			if( sortDirection != SortDirection.None )
			{
				if ( sortDirection == SortDirection.Ascending )
					filterOperator = includeValue ? FilterOperator.GreaterThanOrEqual : FilterOperator.GreaterThan;
				else
					filterOperator = includeValue ? FilterOperator.LessThanOrEqual : FilterOperator.LessThan;
			}

			return new FilterExpression( propertyName, filterOperator, constantValue );
		}
    }
}
