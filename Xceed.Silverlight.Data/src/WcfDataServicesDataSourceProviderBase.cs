using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Services.Client;
using System.Data.Services.Common;
using System.Linq;
using System.Reflection;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Base for providers over WCF Data Services; filter groups, jumps and group counts are never
	/// supported, and stats are limited to counting.
	/// </summary>
	public abstract class WcfDataServicesDataSourceProviderBase : AsyncDataSourceProvider, ICountRestrictedProvider
	{
		protected WcfDataServicesDataSourceProviderBase( DataServiceContext dataServiceContext )
		{
			if( dataServiceContext == null )
				throw new ArgumentNullException( "dataServiceContext" );

			this.DataServiceContext = dataServiceContext;
		}

		internal WcfDataServicesDataSourceProviderBase()
		{
		}

		public override bool CanSkip
		{
			get
			{
				return true;
			}
		}

		public override bool CanFilter
		{
			get
			{
				return true;
			}
		}

		public sealed override bool CanFilterGroup
		{
			get
			{
				return false;
			}
		}

		public sealed override bool CanJump
		{
			get
			{
				return false;
			}
		}

		public sealed override bool CanJumpToItem
		{
			get
			{
				return false;
			}
		}

		public override bool CanCount
		{
			get
			{
				return false;
			}
		}

		public sealed override bool CanGroupCount
		{
			get
			{
				return false;
			}
		}

		public override bool CanCalculateStats
		{
			get
			{
				// Stats are done by issuing count queries, so they depend on count support.
				return this.CanCount;
			}
		}

		public long? InitialItemCount
		{
			get;
			set;
		}

		protected DataServiceContext DataServiceContext
		{
			get;
			private set;
		}

		/// <summary>
		/// Reports that queries are length limited; OData requests are sent as URIs.
		/// </summary>
		internal override bool IsQueryLengthLimited
		{
			get
			{
				return true;
			}
		}

		protected override IEnumerable<SortDescription> GetPrimaryKeyInfo()
		{
			// Key properties come from DataServiceKeyAttribute on the element type; with no
			// attribute the key is empty.
			IEnumerable<object> attributes = this.ElementType.GetCustomAttributes( typeof( DataServiceKeyAttribute ), true );

			foreach( DataServiceKeyAttribute keyAttribute in attributes )
			{
				foreach( string keyName in keyAttribute.KeyNames )
				{
					// Interning makes identical key names share one string instance.
					string memberName = String.Intern( keyName );

					yield return new SortDescription( memberName, ListSortDirection.Ascending );
				}
			}
		}

		protected override bool CanSortBy( IEnumerable<SortDescription> sortOrder )
		{
			foreach( SortDescription sort in sortOrder )
			{
				//WCF Data Services does not support sorting on an entity set or collection.
				if( sort.PropertyName.Contains( '[' ) == true )
					return false;
			}

			return base.CanSortBy( sortOrder );
		}

		protected override IEnumerable<Type> GetSupportedStatFunctions( Type dataType )
		{
			//CountFunction is supported by a provider only if a provider supports counting, and filtering and filtering includes 'Equal' and 'NotEqual' FilterOperators.

			if( this.CanCount == true )
			{
				//If the member is nullable, we need to verify if we can filter it using the 'Equal' and 'NotEqual' FilterOperators.
				var canCountNull = ( DataUtils.IsNullableType( dataType ) == false );

				if( ( canCountNull == false ) && ( this.CanFilter == true ) )
				{
					IList<FilterOperator> supportedFilterOperators = this.GetSupportedFilterOperators( dataType ).ToList();

					canCountNull = ( supportedFilterOperators.Contains( FilterOperator.Equal ) && supportedFilterOperators.Contains( FilterOperator.NotEqual ) );
				}

				if( canCountNull == true )
				{
					yield return typeof( CountFunction );
				}
			}
		}

		protected override IAsyncResult BeginExecuteGroupCountQuery( GroupCountQueryParameters queryParameters, AsyncCallback callback, object state )
		{
			throw new NotSupportedException();
		}

		protected override GroupCountQueryResult EndExecuteGroupCountQuery( IAsyncResult asyncResult )
		{
			throw new NotSupportedException();
		}

		protected override IAsyncResult BeginExecuteStatQuery( StatQueryParameters queryParameters, AsyncCallback callback, object state )
		{
			CountFunction countFunction = queryParameters.Function.StatFunction as CountFunction;

			// Only CountFunction is served; any other stat function throws.
			if( countFunction == null )
				throw new NotSupportedException();

			//CountFunction.IncludeNullValues == false will add the following FilterExpression if the element is nullable: FilterExpression( 'Member', FilterOperator.NotEqual, null ).
			//CountFunction.IncludeNullValues == true will add the following FilterExpression if the element is nullable: FilterExpression( 'Member', FilterOperator.Equal, null ).

			FilterRequest filterRequest = queryParameters.Filter;
			FilterExpressionBase expression = ( filterRequest != null ? filterRequest.Expression : null );

			//WcfDataServicesDataSourceProvider only supports CountFunction for one Property.
			string propertyName = countFunction.GetSourcePropertyNames().Single();
			bool isPropertyNullable = DataUtils.IsNullableType( this.GetElementMemberType( propertyName ) );

			if( isPropertyNullable == true )
			{
				if( countFunction.IncludeNullValues == true )
				{
					// E.g.: 'x' => Equals( Member, null ) or 'x' => Equals( Member, null ) || ( expression )
					var includeNullsExpression = new FilterExpression( propertyName, FilterOperator.Equal, null );

					if( expression != null )
					{
						// Including nulls widens the caller filter with an OR, so rows match
						// either condition.
						expression = new OrFilterExpression( new[] { includeNullsExpression, expression } );
					}
					else
					{
						expression = includeNullsExpression;
					}
				}
				else
				{
					// E.g.: 'x' => ( NotEquals( Member, null ) && ( expression ) ) or 'x' => NotEquals( Member, null ) 
					var ignoreNullsExpression = new FilterExpression( propertyName, FilterOperator.NotEqual, null );

					if( expression != null )
					{
						// Excluding nulls narrows the caller filter with an AND.
						expression = new AndFilterExpression( new[] { ignoreNullsExpression, expression } );
					}
					else
					{
						expression = ignoreNullsExpression;
					}
				}
			}

			//Check to see if we need to substitute the FilterRequest since the Expression may have been modified.
			if( filterRequest != null )
			{
				// The request is rebuilt because the expression may have changed; with no original
				// request and no expression, the count stays unfiltered.
				filterRequest = new FilterRequest( filterRequest.Filter, expression );
			}
			else if( expression != null )
			{
				filterRequest = new FilterRequest( expression );
			}
			else
			{
				filterRequest = null;
			}

			var parameters = new CountQueryParameters( queryParameters.Sort, filterRequest, null, queryParameters.FilterGroup );

			// The stat query becomes a count query, and EndExecuteStatQuery unwraps the count as
			// the stat result.
			return this.BeginExecuteCountQuery( parameters, callback, state );
		}

		protected override StatQueryResult EndExecuteStatQuery( IAsyncResult asyncResult )
		{
			CountQueryResult countResult = this.EndExecuteCountQuery( asyncResult );

			return new StatQueryResult( new StatResult( countResult.Count ) );
		}

		//WCF Data Services does not support filtering on an entity set or collection.
		internal override IEnumerable<FilterOperator> SupportedFilterOperators( string dataString )
		{
			// A member path containing '[' is reported as not filterable, giving null operators.
			if( dataString.Contains( '[' ) == true )
				return null;

			return base.SupportedFilterOperators( dataString );
		}
	}
}
