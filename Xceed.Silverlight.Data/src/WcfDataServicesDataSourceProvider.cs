/*
 * Wraps an untyped WCF Data Services query in a provider. Through reflection it builds a generic
 * provider closed over the query's element type, then forwards every count and data query, as well
 * as CanCount and ElementType, to it. The inner provider is created in the constructors, so it
 * exists before any other member is called. Initialize passes the Dispatcher to it before running
 * the base initialization. When counting is forced, the query is asked to include its total count
 * unless its URI already does.
 */
using System;
using System.Data.Services;
using System.Data.Services.Client;
using System.Reflection;

namespace Xceed.Silverlight.Data
{
	public sealed class WcfDataServicesDataSourceProvider : WcfDataServicesDataSourceProviderBase
	{
		private WcfDataServicesDataSourceProviderBase m_dataSourceProvider;

		/// <summary>
		/// Defaults to no context and forced counting; the canCount argument of the other overloads
		/// is passed on as forceCount.
		/// </summary>
		public WcfDataServicesDataSourceProvider( DataServiceQuery dataServiceQuery )
		{
			if( dataServiceQuery == null )
				throw new ArgumentNullException( "dataServiceQuery" );

			this.Initialize( dataServiceQuery, null, true );
		}

		public WcfDataServicesDataSourceProvider( DataServiceQuery dataServiceQuery, bool canCount )
		{
			if( dataServiceQuery == null )
				throw new ArgumentNullException( "dataServiceQuery" );

			this.Initialize( dataServiceQuery, null, canCount );
		}

		public WcfDataServicesDataSourceProvider( DataServiceQuery dataServiceQuery, DataServiceContext dataServiceContext )
		{
			if( dataServiceQuery == null )
				throw new ArgumentNullException( "dataServiceQuery" );

			this.Initialize( dataServiceQuery, dataServiceContext, true );
		}

		public WcfDataServicesDataSourceProvider( DataServiceQuery dataServiceQuery, DataServiceContext dataServiceContext, bool canCount )
		{
			if( dataServiceQuery == null )
				throw new ArgumentNullException( "dataServiceQuery" );

			this.Initialize( dataServiceQuery, dataServiceContext, canCount );
		}

		public override bool CanCount
		{
			get
			{
				return m_dataSourceProvider.CanCount;
			}
		}

		protected override internal Type ElementType
		{
			get
			{
				return m_dataSourceProvider.ElementType;
			}
		}

		protected override void Initialize()
		{
			m_dataSourceProvider.Init( this.Dispatcher );

			base.Initialize();
		}

		protected override IAsyncResult BeginExecuteCountQuery( CountQueryParameters queryParameters, AsyncCallback callback, object state )
		{
			return m_dataSourceProvider.BeginExecuteCountQueryCore( queryParameters, callback, state );
		}

		protected override CountQueryResult EndExecuteCountQuery( IAsyncResult asyncResult )
		{
			return m_dataSourceProvider.EndExecuteCountQueryCore( asyncResult );
		}

		protected override IAsyncResult BeginExecuteDataQuery( DataQueryParameters queryParameters, AsyncCallback callback, object state )
		{
			return m_dataSourceProvider.BeginExecuteDataQueryCore( queryParameters, callback, state );
		}

		protected override DataQueryResult EndExecuteDataQuery( IAsyncResult asyncResult )
		{
			return m_dataSourceProvider.EndExecuteDataQueryCore( asyncResult );
		}

		private void Initialize( DataServiceQuery dataServiceQuery, DataServiceContext dataServiceContext, bool forceCount )
		{
			m_dataSourceProvider = CreateDataSourceProvider( dataServiceQuery, dataServiceContext, forceCount );
		}

		private static WcfDataServicesDataSourceProviderBase<TElement> CreateDataSourceProvider<TElement>( DataServiceQuery<TElement> dataServiceQuery, DataServiceContext dataServiceContext, bool forceCount )
		{
			// The result of IncludeTotalCount replaces the query; if the call throws, the original
			// query is kept and the provider is built without a count request.
			if( ( forceCount == true ) && ( IsCountingEnabled( dataServiceQuery ) == false ) )
			{
				try
				{
					//First try to add count request to query.
					dataServiceQuery = dataServiceQuery.IncludeTotalCount();
				}
				catch( Exception )
				{
					//If it fails continue without getting the count.
				}
			}

			// Without a context, the single-argument generic constructor is used.
			if( dataServiceContext == null )
			{
				return new WcfDataServicesDataSourceProvider<TElement>( dataServiceQuery );
			}

			return new WcfDataServicesDataSourceProvider<TElement>( dataServiceQuery, dataServiceContext );
		}

		private static WcfDataServicesDataSourceProviderBase CreateDataSourceProvider( DataServiceQuery dataServiceQuery, DataServiceContext dataServiceContext, bool forceCount )
		{
			// Example: for a query whose ElementType is Customer, this builds
			// DataServiceQuery<Customer>, checks that the instance is one, and invokes
			// CreateDataSourceProvider<Customer>, found as the generic non-public static method
			// with this method's name.
			Type dataServiceQueryType = typeof( DataServiceQuery<> );
			dataServiceQueryType = dataServiceQueryType.MakeGenericType( dataServiceQuery.ElementType );

			if( dataServiceQueryType.IsAssignableFrom( dataServiceQuery.GetType() ) )
			{
				MethodInfo thisMethod = ( MethodInfo )MethodInfo.GetCurrentMethod();

				foreach( MethodInfo method in thisMethod.ReflectedType.GetMethods( BindingFlags.NonPublic | BindingFlags.Static ) )
				{
					// Both overloads share this name and are listed, but only the other one is
					// generic, so that is the one picked.
					if( method.IsGenericMethod && ( method.Name == thisMethod.Name ) )
					{
						MethodInfo factoryMethod = method.MakeGenericMethod( dataServiceQuery.ElementType );
						object result = factoryMethod.Invoke( null, new object[] { dataServiceQuery, dataServiceContext, forceCount } );

						return ( WcfDataServicesDataSourceProviderBase )result;
					}
				}
			}

			// Reached when the query is not a DataServiceQuery<ElementType> or no matching generic
			// method is found.
			throw new NotSupportedException();
		}

		private static bool IsCountingEnabled<TElement>( DataServiceQuery<TElement> dataServiceQuery )
		{
			if( dataServiceQuery == null )
				return false;

			Uri requestUri = dataServiceQuery.RequestUri;

			// The query string is lowercased first, so $InlineCount=AllPages also counts; a null
			// query or RequestUri means counting is not enabled.
			return ( ( requestUri != null ) && ( requestUri.Query.ToLowerInvariant().Contains( "$inlinecount=allpages" ) ) );
		}
	}
}
