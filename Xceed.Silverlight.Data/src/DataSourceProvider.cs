namespace Xceed.Silverlight.Data
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Threading;
	
	using Xceed.Silverlight.Data.Stats;

	/// <summary>
	/// Provides the base class for all DataSourceProviders.
	/// </summary>
	public abstract class DataSourceProvider : INotifyDataSourceChanged
	{
		/// <summary>
		/// Each Begin/End pair gets its own call id so that ValidateCallEnd can reject an
		/// IAsyncResult produced by a different kind of call.
		/// </summary>
		private readonly static Guid ExecuteCountQueryCallId = DataUtils.CreateCallId();
		private readonly static Guid ExecuteDataQueryCallId = DataUtils.CreateCallId();
		private readonly static Guid ExecuteGroupCountQueryCallId = DataUtils.CreateCallId();
		private readonly static Guid ExecuteStatQueryCallId = DataUtils.CreateCallId();
		private readonly static Guid ExecuteStatQueryPrerequisiteFunctionsCallId = DataUtils.CreateCallId();
		private readonly static Guid ExecuteNativeStatQueryCallId = DataUtils.CreateCallId();
		/// <summary>
		/// Marks a synthetic AsyncResult that carries an exception thrown while starting a query,
		/// so EndExecute reads the exception instead of calling the End Core method.
		/// </summary>
		private readonly static Guid ExecuteExceptionCallId = DataUtils.CreateCallId();

		/// <summary>
		/// Stays 0 until set; the setter accepts 0 but rejects negatives.
		/// </summary>
		private int m_pageSize;
		/// <summary>
		/// Backing delegate for UnhandledException; updated with compare-and-exchange loops rather
		/// than a lock.
		/// </summary>
		private EventHandler<UnhandledDataExceptionEventArgs> m_unhandledException;
		private EventHandler<DataSourceChangedEventArgs> m_dataSourceChanged;
		/// <summary>
		/// Filled lazily by PrimaryKeyInfo; null means GetPrimaryKeyInfo has not been asked yet.
		/// </summary>
		private List<SortDescription> m_primaryKeyInfo;
		private Dispatcher m_dispatcher;
		/// <summary>
		/// Set only at the end of Init, so a second Init with the same dispatcher returns without
		/// re-creating the scheduler or calling Initialize again.
		/// </summary>
		private bool m_isInitialized;
		/// <summary>
		/// Created in Init; all queries share this one queue, so a provider runs its queries one at
		/// a time in arrival order.
		/// </summary>
		private TaskScheduler m_taskScheduler;
		private DispatcherSynchronizationContext m_synchonizationContext;

		internal DataSourceProvider()
		{
		}
		
		//methods to implement in each DataSourceProvider
		protected internal abstract Type ElementType { get; }
		/// <summary>
		/// May return null, which PrimaryKeyInfo treats as an empty key and
		/// CheckMinimumRequirements then rejects.
		/// </summary>
		protected abstract IEnumerable<SortDescription> GetPrimaryKeyInfo();

		/// <summary>
		/// The Begin/End Core pairs below receive parameters whose items are already unwrapped, and
		/// must return results holding the provider's own element objects; the Internal methods
		/// handle the RawDataItem conversion on both sides.
		/// </summary>
		internal abstract bool IsAsynchronous { get; }
		internal abstract IAsyncResult BeginExecuteCountQueryCore( CountQueryParameters queryParameters, AsyncCallback callback, object state );
		internal abstract CountQueryResult EndExecuteCountQueryCore( IAsyncResult asyncResult );
		internal abstract IAsyncResult BeginExecuteDataQueryCore( DataQueryParameters queryParameters, AsyncCallback callback, object state );
		internal abstract DataQueryResult EndExecuteDataQueryCore( IAsyncResult asyncResult );
		internal abstract IAsyncResult BeginExecuteGroupCountQueryCore( GroupCountQueryParameters queryParameters, AsyncCallback callback, object state );
		internal abstract GroupCountQueryResult EndExecuteGroupCountQueryCore( IAsyncResult asyncResult );
		internal abstract IAsyncResult BeginExecuteStatQueryCore( StatQueryParameters queryParameters, AsyncCallback callback, object state );
		internal abstract StatQueryResult EndExecuteStatQueryCore( IAsyncResult asyncResult );
		
		//capabilities
		internal abstract bool IsCachingAllowed { get; }
		internal abstract bool IsBufferingAllowed { get; }
		
		#region reports its real capabilities

		//the provider is able to apply a filter on the data when querying the data
		public virtual bool CanFilter
		{
			// Every capability defaults to false, so a derived provider must override each one it
			// supports, or the matching Begin...Internal check throws DataInternalException before
			// any query is queued.
			get
			{
				return false;
			}
		}

		//the provider is able to jump to an item when querying the data
		public virtual bool CanJumpToItem
		{
			get
			{
				return false;
			}
		}

		//the provider is able to jump to an index position when querying the data
		public virtual bool CanJump
		{
			get
			{
				return false;
			}
		}

		//the provider is able to apply a filter on the grouping 
		public virtual bool CanFilterGroup
		{
			get
			{
				return false;
			}
		}

		//the provider is able to skip some of the queried data
		public virtual bool CanSkip
		{
			get
			{
				return false;
			}
		}

		//the provider is able to return the total number of items the query will return when it is run
		public virtual bool CanCount
		{
			get
			{
				return false;
			}
		}

		//the provider is able to create the groups on the server and define the number of items of each group.
		public virtual bool CanGroupCount
		{
			get
			{
				return false;
			}
		}

		//the provider is able to calculate Stats values
		public virtual bool CanCalculateStats
		{
			get
			{
				return false;
			}
		}

		//the provider is able to sort its data
		internal virtual bool CanSort
		{
			// Checked against DataQueryParameters.Sort in BeginExecuteDataQueryInternal,
			// separately from CanSortBy, which only looks at the member types.
			get 
			{
				return false; 
			}
		}

		//the provider is limiting the network query length and some kind of filters may be not applicable
		internal virtual bool IsQueryLengthLimited
		{
			get
			{
				return false; 
			}
		}

		//the primary key values cannot be determined
		internal virtual bool IsPrimaryKeyVolatile
		{
			get
			{
				return false; 
			}
		}

		//can apply a Predicate in filtering
		internal virtual bool CanFilterPredicate
		{
			// Gates Predicate filters; both CanFilterBy(Predicate) and the Filter.Filter checks in
			// the Begin methods read it.
			get
			{
				return false;
			}
		}

		//can jump at an item that does not exist anymore
		internal virtual bool CanJumpToDeletedItem
		{
			get
			{
				return false;
			}
		}

		#endregion

		/// <summary>
		/// The key is read from GetPrimaryKeyInfo once and cached, so later changes made by the
		/// derived class are not seen; a null answer caches an empty list.
		/// </summary>
		internal IEnumerable<SortDescription> PrimaryKeyInfo
		{
			get 
			{
				if( m_primaryKeyInfo == null )
				{
					m_primaryKeyInfo = new List<SortDescription>( 3 );
					IEnumerable<SortDescription> pki = this.GetPrimaryKeyInfo();
					if( pki != null )
					{
						m_primaryKeyInfo.AddRange( pki );
					}
				}
				return m_primaryKeyInfo;
			}
		}

		internal Dispatcher Dispatcher
		{
			get { return m_dispatcher; }
		}

		/// <summary>
		/// Gets or sets the page size.
		/// </summary>
		public int PageSize
		{
			get
			{
				return m_pageSize;
			}
			set
			{
				// Zero is allowed; only negative sizes are rejected.
				if( value < 0 )
				{
					throw new ArgumentOutOfRangeException( "PageSize", "PageSize must be greater than or equal to zero." );
				}
				m_pageSize = value;
			}
		}

		/// <summary>
		/// Occurs when the DataSourceProvider throws an exception.
		/// </summary>
		public event EventHandler<UnhandledDataExceptionEventArgs> UnhandledException
		{
			// Lock-free add: the combined delegate is stored only if the field still holds the
			// value read; if another thread changed it in between, CompareExchange returns the new
			// value and the loop combines again from there.
			add
			{
				EventHandler<UnhandledDataExceptionEventArgs> oldHandler = m_unhandledException;
				EventHandler<UnhandledDataExceptionEventArgs> newHandler;
				do
				{
					newHandler = oldHandler;
					EventHandler<UnhandledDataExceptionEventArgs> maskedHandler = (EventHandler<UnhandledDataExceptionEventArgs>)Delegate.Combine( newHandler, value );
					oldHandler = System.Threading.Interlocked.CompareExchange( ref m_unhandledException, maskedHandler, newHandler );
				}
				while( oldHandler != newHandler );
			}
			// Same retry loop as add, using Delegate.Remove.
			remove
			{
				EventHandler<UnhandledDataExceptionEventArgs> oldHandler = m_unhandledException;
				EventHandler<UnhandledDataExceptionEventArgs> newHandler;
				do
				{
					newHandler = oldHandler;
					EventHandler<UnhandledDataExceptionEventArgs> maskedHandler = (EventHandler<UnhandledDataExceptionEventArgs>)Delegate.Remove( newHandler, value );
					oldHandler = System.Threading.Interlocked.CompareExchange( ref m_unhandledException, maskedHandler, newHandler );
				}
				while( oldHandler != newHandler );
			}
		}

		/// <summary>
		/// Rethrows the exception inside a delegate run through the Dispatcher's synchronization
		/// context, so it surfaces on the UI thread instead of the thread that caught it.
		/// </summary>
		internal void HandleAsyncException( Exception e )
		{
			//the exception must be triggered in the UI Thread
			Action throwException = delegate { throw e; };
			m_synchonizationContext.InvokeAction( throwException );
		}
		
		/// <summary>
		/// Handlers must run on the UI thread, so the raise goes through the synchronization
		/// context created in Init; calling this before Init fails because that context is still
		/// null.
		/// </summary>
		private void OnUnhandledException( UnhandledDataExceptionEventArgs e )
		{
			//the event must be trigger in the UI Thread
			m_synchonizationContext.InvokeAction<UnhandledDataExceptionEventArgs>( this.RaiseUnhandledException, e );
		}

		private void RaiseUnhandledException( UnhandledDataExceptionEventArgs e )
		{
			if( m_unhandledException != null )
			{
				m_unhandledException( this, e );
			}
		}

		/// <summary>
		/// Starts with Throw as the default answer and passes the retry count so handlers can limit
		/// retries; the returned value is whatever Result holds after OnUnhandledException returns.
		/// </summary>
		private ErrorResultAction HandleException( Exception exception, int retryCount )
		{
			UnhandledDataExceptionEventArgs e = new UnhandledDataExceptionEventArgs( exception, ErrorResultAction.Throw, retryCount );
			this.OnUnhandledException( e );
			return e.Result;
		}
		
		#region INotifyDataSourceChanged Members

		/// <summary>
		/// Explicit interface event with a plain backing delegate; RaiseDataSourceChanged copies it
		/// to a local before testing it.
		/// </summary>
		event EventHandler<DataSourceChangedEventArgs> INotifyDataSourceChanged.DataSourceChanged
		{
			add
			{
				m_dataSourceChanged += value;
			}
			remove
			{
				m_dataSourceChanged -= value;
			}
		}

		/// <summary>
		/// Raises the DataSourceChanged event.
		/// </summary>
		/// <param name="e">Arguments of the event being raised.</param>
		protected void OnDataSourceChanged( DataSourceChangedEventArgs e )
		{
			//the event must be trigger in the UI Thread
			m_synchonizationContext.InvokeAction<DataSourceChangedEventArgs>( this.RaiseDataSourceChanged, e );
		}

		/// <summary>
		/// With no subscriber, nothing is wrapped and no old item is deleted.
		/// </summary>
		private void RaiseDataSourceChanged( DataSourceChangedEventArgs e )
		{
			EventHandler<DataSourceChangedEventArgs> raise = m_dataSourceChanged;
			if( raise == null )
				return;

			var wrappedEventArgs = WrapDataObjectEventArgs( e );
			// Goes on only for a Reset or for an action that carries at least one item in the list
			// that action uses; for example an Add whose wrapped NewItems is empty is dropped.
			if( ( wrappedEventArgs.Action != DataSourceChangedAction.Reset )
				&& ( wrappedEventArgs.Action != DataSourceChangedAction.Add || wrappedEventArgs.NewItems.Count == 0 )
				&& ( wrappedEventArgs.Action != DataSourceChangedAction.Remove || wrappedEventArgs.OldItems.Count == 0 )
				&& ( wrappedEventArgs.Action != DataSourceChangedAction.Replace || wrappedEventArgs.NewItems.Count == 0 )
				&& ( wrappedEventArgs.Action != DataSourceChangedAction.ItemChanged || wrappedEventArgs.ItemsChanged.Count == 0 ) )
				return;


			IList<object> newItems = wrappedEventArgs.NewItems;
			IList<object> oldItems = wrappedEventArgs.OldItems;
			// When both lists have the same length, as in a Replace, an old item that also appears
			// among the new items is kept; otherwise every old item is deleted. Example: old [A,
			// B], new [B, C] deletes only A; a Remove of [A] has no new items, so A is deleted.
			bool sameCount = ( newItems.Count == oldItems.Count );
			for( int i = 0; i < oldItems.Count; i++ )
			{
				bool deleteItem = true;
				if( sameCount )
				{
					deleteItem = !newItems.Contains( oldItems[ i ] );
				}
				if( deleteItem )
				{
					( ( RawDataItem )oldItems[ i ] ).Delete();
				}
			}
			raise( this, wrappedEventArgs );
		}

		#endregion

		/// <summary>
		/// Returns the supported filter operators for a given Type.
		/// </summary>
		/// <param name="dataType">The Type to use when deciding which filter operators are supported.</param>
		/// <returns>The supported filter operators for the passed in Type.</returns>
		protected virtual IEnumerable<FilterOperator> GetSupportedFilterOperators( Type dataType )
		{
			// No type means no operator, which makes CanFilterByVisitor reject any filter on a
			// member whose type is unknown.
			if( dataType == null )
				yield break;

			// A nullable struct is judged by its underlying type, so int? gets the same operators
			// as int.
			if( DataUtils.IsNullableStruct( dataType ) )
			{
				dataType = System.Nullable.GetUnderlyingType( dataType );
			}

			// Equality needs a primitive, an enum, a type equatable to itself, or any IComparable
			// type.
			if( ( dataType.IsPrimitive == true )
				|| ( dataType.IsEnum == true )
				|| ( typeof( IEquatable<> ).MakeGenericType( new[] { dataType } ).IsAssignableFrom( dataType ) == true )
				|| ( typeof( IComparable ).IsAssignableFrom( dataType ) == true ) )
			{
				yield return FilterOperator.Equal;
				yield return FilterOperator.NotEqual;
			}

			// Ordering needs a primitive, an enum or IComparable; a type that is only
			// IEquatable<T> gets Equal and NotEqual alone.
			if( ( dataType.IsPrimitive == true )
				|| ( dataType.IsEnum == true )
				|| ( typeof( IComparable ).IsAssignableFrom( dataType ) == true ) )
			{
				yield return FilterOperator.LessThan;
				yield return FilterOperator.LessThanOrEqual;
				yield return FilterOperator.GreaterThan;
				yield return FilterOperator.GreaterThanOrEqual;
			}

			// The text operators are only for string; since string is also IComparable, a string
			// member gets all ten operators.
			if( typeof( string ) == dataType )
			{
				yield return FilterOperator.StartsWith;
				yield return FilterOperator.EndsWith;
				yield return FilterOperator.Contains;
				yield return FilterOperator.ContainedIn;
			}
		}

		/// <summary>
		/// Returns the supported stat function types for a given Type.
		/// </summary>
		/// <param name="dataType">The dataType to use when deciding which stat functions are supported.</param>
		/// <returns>The supported stat function types for the passed in Type.</returns>
		protected virtual IEnumerable<System.Type> GetSupportedStatFunctions( System.Type dataType )
		{
			// No stat function is supported by default, so IsStatFunctionSupported returns false
			// until a derived class lists types here.
			yield break;
		}

		/// <summary>
		/// A null or empty sort order is accepted; otherwise every property must resolve on the
		/// element type and, after unwrapping nullable, be IComparable.
		/// </summary>
		protected virtual bool CanSortBy( IEnumerable<SortDescription> sortOrder )
		{
			if( sortOrder != null )
			{
				Type type;
				foreach( SortDescription sortDescription in sortOrder )
				{
					if( !this.FindElementMemberType( sortDescription.PropertyName, out type ) )
						return false;

					if( DataUtils.IsNullableStruct( type ) )
					{
						type = Nullable.GetUnderlyingType( type );
					}

					if( !typeof( IComparable ).IsAssignableFrom( type ) )
						return false;
				}
			}

			return true;
		}

		internal virtual IEnumerable<FilterOperator> SupportedFilterOperators( Type dataType )
		{
			return GetSupportedFilterOperators( dataType );
		}

		/// <summary>
		/// Resolves the member by name first; an unknown name throws ArgumentException from
		/// GetElementMemberType.
		/// </summary>
		internal virtual IEnumerable<FilterOperator> SupportedFilterOperators( string dataString )
		{
			Type dataType = this.GetElementMemberType( dataString );
			return this.GetSupportedFilterOperators( dataType );
		}

		internal virtual System.Collections.Generic.IEnumerable<System.Type> SupportedStatFunctions( System.Type dataType )
		{
			return GetSupportedStatFunctions( dataType );
		}

		/// <summary>
		/// By default a function counts as native as soon as it is supported for its source types;
		/// derived classes can narrow this so that more functions go through prerequisites.
		/// </summary>
		internal virtual bool IsStatFunctionSupportedNatively( StatFunction statFunction )
		{
			return this.IsStatFunctionSupported( statFunction );
		}

		/// <summary>
		/// Each distinct source member type must list the function's exact type, or an abstract
		/// base of it, among its supported stat functions; one type that fails makes the answer
		/// false.
		/// </summary>
		internal bool IsStatFunctionSupported( StatFunction statFunction )
		{
			if( statFunction == null )
				return false;

			List<Type> elementMemberTypes = new List<Type>();
			if( statFunction.GetSourcePropertyNames().Count > 0 )
			{
				// An unknown source property name throws from GetElementMemberType instead of
				// returning false.
				elementMemberTypes.AddRange( statFunction.GetSourcePropertyNames().Select( spn => this.GetElementMemberType( spn ) ).Distinct() );
			}
			else
			{
				// A function with no source property is checked once against a null type.
				elementMemberTypes.Add( null );
			}

			Type statFunctionType = statFunction.GetType();
			bool supported = false;
			foreach( Type elementMemberType in elementMemberTypes )
			{
				supported = false;
				foreach( Type supportedStatFunctionType in this.SupportedStatFunctions( elementMemberType ) )
				{
					supported = ( supportedStatFunctionType == statFunctionType ) || ( supportedStatFunctionType.IsAbstract && supportedStatFunctionType.IsAssignableFrom( statFunctionType ) );
					if( supported )
						break;
				}
				if( !supported )
					break;
			}

			return supported;
		}

		internal virtual bool IsSortOrderSupported( IEnumerable<SortDescription> sortOrder )
		{
			return this.CanSortBy( sortOrder );
		}

		/// <summary>
		/// A null predicate means no filtering, so it is always allowed.
		/// </summary>
		internal bool CanFilterBy( Predicate<object> predicate )
		{
			return ( predicate == null ) || this.CanFilterPredicate;
		}

		/// <summary>
		/// A null expression is always accepted; otherwise CanFilter must be true and every leaf
		/// must pass CanFilterByVisitor.
		/// </summary>
		internal bool CanFilterBy( FilterExpressionBase filterExpression )
		{
			if( filterExpression == null )
				return true;

			if( this.CanFilter == false )
				return false;

			CanFilterByVisitor visitor = new CanFilterByVisitor( filterExpression, GetElementMemberType, GetSupportedFilterOperators );
			return visitor.Result;
		}
		  
		internal virtual bool CanJumpTo( IEnumerable<SortDescription> properties )
		{
			return this.CanJump;
		}

		//shall return the # of items that shall be queried to ensure filtering and sorting
		internal virtual int GetPageSize()
		{
			return this.PageSize;
		}
		
		//method to verify DataSourceProvider capabilities
		internal void CheckMinimumRequirements()
		{
			// A provider must name at least one primary key property; an empty or null key throws
			// here.
			int nbSortProperties = this.PrimaryKeyInfo.Count();
			if( nbSortProperties <= 0 )
			{
				throw new InvalidOperationException( "An attempt was made to use a data source that has not provided a primary key." );
			}
		}

		/// <summary>
		/// Every capability check runs before anything is queued, so an unsupported request throws
		/// DataInternalException on the caller's thread.
		/// </summary>
		internal IAsyncResult BeginExecuteCountQueryInternal( CountQueryParameters queryParameters, AsyncCallback callback, object state )
		{
			if( this.CanCount == false )
				throw new DataInternalException( "The underlying data source does not support counting." );

			if( ( queryParameters.Filter != null ) && ( queryParameters.Filter.Filter != null ) && ( this.CanFilterPredicate == false ) )
				throw new DataInternalException( "The underlying data source does not support filtering." );

			if( ( queryParameters.Jump != null ) && ( this.CanJump == false ) )
				throw new DataInternalException( "The underlying data source does not support jumping." );

			if( ( queryParameters.FilterGroup != null ) && ( this.CanFilterGroup == false ) )
				throw new DataInternalException( "The underlying data source does not support group filtering." );
			
			//provides an implementation responsible for unwrapping internal items (internal -> external)
			queryParameters = UnwrapLayer( queryParameters );

			// The lambda captures the unwrapped parameters; BeginExecute queues it and later gives
			// it the queue's own callback.
			return this.BeginExecute( ExecuteCountQueryCallId, ( cb, st ) => this.BeginExecuteCountQueryCore( queryParameters, cb, st ), this.EndExecuteCountQueryCore, callback, state );
		}

		internal CountQueryResult EndExecuteCountQueryInternal( IAsyncResult asyncResult )
		{
			// The call result is the (result, exception) tuple that EndExecute passed to the
			// delivery delegate.
			asyncResult.ValidateCallEnd( ExecuteCountQueryCallId );
			Tuple<object, Exception> callResult = asyncResult.GetCallResult<Tuple<object, Exception>>();
			CountQueryResult queryResult = callResult.Item1 as CountQueryResult;
			Exception error = callResult.Item2;
			// A provider error is wrapped so the caller sees a DataSourceProviderException with
			// the original as InnerException.
			if( error != null )
				throw new DataSourceProviderException( "An unhandled exception was raised by the DataSourceProvider. Refer to the InnerException for more information.", error );

			if( queryResult == null )
				throw new DataSourceProviderException( "The query result is required." );

			if( queryResult.Count < 0 )
				throw new DataSourceProviderException( "The count value cannot be less than zero." );

			//internal data --> external data
			return this.WrapDataObjectQueryResult( queryResult );
		}

		/// <summary>
		/// The same pattern as the count query, with checks for skip, sort, predicate filters, item
		/// jumps and index jumps.
		/// </summary>
		internal IAsyncResult BeginExecuteDataQueryInternal( DataQueryParameters queryParameters, AsyncCallback callback, object state )
		{
			if( ( queryParameters.Skip != null ) && ( this.CanSkip == false ) )
				throw new DataInternalException( "The underlying data source does not support skipping." );

			if( ( queryParameters.Sort != null ) && ( this.CanSort == false ) )
				throw new DataInternalException( "The underlying data source does not support sorting." );

			if( ( queryParameters.Filter != null ) && ( queryParameters.Filter.Filter != null ) && ( this.CanFilterPredicate == false ) )
				throw new DataInternalException( "The underlying data source does not support filtering." );

			if( ( queryParameters.ItemJump != null ) && ( this.CanJumpToItem == false ) )
				throw new DataInternalException( "The underlying data source does not support jumping to items." );
			
			if( ( queryParameters.Jump != null ) && ( this.CanJump == false ) )
				throw new DataInternalException( "The underlying data source does not support jumping." );

			//provides an implementation responsible for unwrapping internal items (internal -> external)
			queryParameters = UnwrapLayer( queryParameters );
			return this.BeginExecute( ExecuteDataQueryCallId, ( cb, st ) => this.BeginExecuteDataQueryCore( queryParameters, cb, st ), this.EndExecuteDataQueryCore, callback, state );
		}

		internal DataQueryResult EndExecuteDataQueryInternal( IAsyncResult asyncResult )
		{
			asyncResult.ValidateCallEnd( ExecuteDataQueryCallId );
			Tuple<object, Exception> callResult = asyncResult.GetCallResult<Tuple<object, Exception>>();
			DataQueryResult queryResult = callResult.Item1 as DataQueryResult;
			Exception error = callResult.Item2;
			if( error != null )
				throw new DataSourceProviderException( "An unhandled exception was raised by the DataSourceProvider. Refer to the InnerException for more information.", error );

			if( queryResult == null )
				throw new DataSourceProviderException( "The query result is required." );

			if( queryResult.InlineCount < 0 )
				throw new DataSourceProviderException( "The inline count cannot be less than zero." );

			if( queryResult.TotalCount < 0 )
				throw new DataSourceProviderException( "The total count cannot be less than zero." );

			//internal data --> external data
			return this.WrapDataObjectQueryResult( queryResult );
		}

		internal IAsyncResult BeginExecuteGroupCountQueryInternal( GroupCountQueryParameters queryParameters, AsyncCallback callback, object state )
		{
			if( this.CanGroupCount == false )
				throw new DataInternalException( "The underlying data source does not support group counting." );

			if( ( queryParameters.Filter != null ) && ( queryParameters.Filter.Filter != null ) && ( this.CanFilterPredicate == false ) )
				throw new DataInternalException( "The underlying data source does not support filtering." );

			if( ( queryParameters.Jump != null ) && ( this.CanJump == false ) )
				throw new DataInternalException( "The underlying data source does not support jumping." );

			if( ( queryParameters.FilterGroup != null ) && ( this.CanFilterGroup == false ) )
				throw new DataInternalException( "The underlying data source does not support group filtering." );
			
			//provides an implementation responsible for unwrapping internal items (internal -> external)
			queryParameters = UnwrapLayer( queryParameters );
			return this.BeginExecute( ExecuteGroupCountQueryCallId, ( cb, st ) => this.BeginExecuteGroupCountQueryCore( queryParameters, cb, st ), this.EndExecuteGroupCountQueryCore, callback, state );
		}

		internal GroupCountQueryResult EndExecuteGroupCountQueryInternal( IAsyncResult asyncResult )
		{
			asyncResult.ValidateCallEnd( ExecuteGroupCountQueryCallId );
			Tuple<object, Exception> callResult = asyncResult.GetCallResult<Tuple<object, Exception>>();
			GroupCountQueryResult queryResult = callResult.Item1 as GroupCountQueryResult;
			Exception error = callResult.Item2;
			if( error != null )
				throw new DataSourceProviderException( "An unhandled exception was raised by the DataSourceProvider. Refer to the InnerException for more information.", error );

			if( queryResult == null )
				throw new DataSourceProviderException( "The query result is required." );

			// A null GroupCounts is treated as a provider error, like a null result.
			if( queryResult.GroupCounts == null )
				throw new DataSourceProviderException( "The query result must provided a GroupCounts value." );

			//internal data --> external data
			return this.WrapDataObjectQueryResult( queryResult );
		}

		internal IAsyncResult BeginExecuteStatQueryInternal( StatQueryParameters queryParameters, AsyncCallback callback, object state )
		{
			//--If this DataSourceProvider does not support this operation, throw an exception.
			if( this.CanCalculateStats == false )
				throw new DataInternalException( "The underlying data source does not support statistical functions." );

			//--Ensure that the query parameters have valid values.
			if( ( queryParameters.Filter != null ) && ( queryParameters.Filter.Filter != null ) && ( this.CanFilterPredicate == false ) )
				throw new DataInternalException( "The underlying data source does not support filtering." );

			if( ( queryParameters.FilterGroup != null ) && ( this.CanFilterGroup == false ) )
				throw new DataInternalException( "The underlying data source does not support group filtering." );

			//--Provide an implementation that unwraps internal items in the query parameters (internal -> external).
			queryParameters = UnwrapLayer( queryParameters );

			// Both a missing request and a missing function throw a DataInternalException with no
			// message.
			StatFunction statFunction = queryParameters.Function == null ? null : queryParameters.Function.StatFunction;
			if( statFunction == null )
				throw new DataInternalException();

			// Rejects a function instance that is already in a running calculation, then sets up
			// its accumulation types once.
			this.CheckIfStatFunctionIsInCalculation( statFunction );
			this.InitializeStatFunction( statFunction );

			IAsyncResult result;
			// A native function is queued as one query; otherwise the function is built from its
			// prerequisites, which are queried one by one.
			if( this.IsStatFunctionSupportedNatively( statFunction ) )
			{
				result = this.StartNativeStatQuery( queryParameters, statFunction, null, callback, state );
			}
			else
			{
				result = this.StartPrerequisiteStatQuery( queryParameters, statFunction, callback, state );
			}

			return result;
		}

		internal StatQueryResult EndExecuteStatQueryInternal( IAsyncResult asyncResult )
		{
			asyncResult.ValidateCallEnd( ExecuteStatQueryCallId );
			Tuple<object, Exception> callResult = asyncResult.GetCallResult<Tuple<object, Exception>>();
			StatQueryResult queryResult = callResult.Item1 as StatQueryResult;
			Exception error = callResult.Item2;

			// Unlike the other End methods, an error is not thrown: it becomes a StatResult that
			// holds the exception, so the caller always gets a result.
			if( error != null )
			{
				queryResult = new StatQueryResult( new StatResult( error ) );
			}
			if( queryResult == null )
				throw new DataSourceProviderException( "The query result is required." );

			//internal data --> external data
			return this.WrapDataObjectQueryResult( queryResult );
		}

		/// <summary>
		/// Only marks the queued task as canceled; a task still waiting is skipped when it reaches
		/// the front of the queue, and a running task's result is dropped in EndExecute.
		/// </summary>
		internal void CancelQuery( IAsyncResult asyncResult )
		{
			m_taskScheduler.Cancel( asyncResult );
		}

		/// <summary>
		/// Wraps one Begin/End Core pair into a queued task and returns a new AsyncResult at once;
		/// that AsyncResult is also the task's id in the scheduler. The task starts when it reaches
		/// the front of the queue, and its completion callback goes through EndExecute, which
		/// handles retries and delivery.
		/// </summary>
		private IAsyncResult BeginExecute( Guid callId, Func<AsyncCallback, object, IAsyncResult> beginExecuteMethod, Func<IAsyncResult, object> endExecuteMethod, AsyncCallback callback, object state )
		{
			AsyncResult asyncResult = new AsyncResult( callId, callback, state );
			// True only while Enqueue is running: if the queue was empty and no throttle delay
			// applies, the task runs inside Enqueue, and a Core call that completes synchronously
			// can then finish the AsyncResult on the caller's thread.
			bool isCompletedSynchronously = true;
			IAsyncResult taskId = asyncResult;
			// Shared by start failures and end failures so the retry count keeps growing across
			// restarts of this task.
			RetryAttempt taskRetryAttempt = new RetryAttempt();

			AsyncCallback queryCallback = delegate( IAsyncResult ar )
			{
				Action<object> sendResult;
				// Both this call and the Core operation must have completed synchronously for the
				// result to be delivered inline; in every other case it is marshalled to the
				// Dispatcher.
				if( isCompletedSynchronously && ar.CompletedSynchronously )
				{
					sendResult = asyncResult.StartSync;
				}
				else
				{
					sendResult = delegate( object qr )
					{
						try
						{
							//the result must be delivered in the UI Thread
							this.Dispatcher.BeginInvoke( () => asyncResult.Start( qr, true ) );
						}
						catch( Exception e )
						{
							// Errors thrown while posting to the Dispatcher are wrapped and
							// rethrown on the UI thread through HandleAsyncException.
							Exception error = e;
							if( !( e is DataSourceProviderException ) )
							{
								error = new DataSourceProviderException( "An unhandled exception was raised by the DataSourceProvider. Refer to the InnerException for more information.", e );
							}

							this.HandleAsyncException( error );
						}
					};
				}

				this.EndExecute( sendResult, endExecuteMethod, ar, taskId, taskRetryAttempt );
			};

			Action task = delegate
			{
				try
				{
					// The state argument is null; the caller's state is kept on the outer
					// AsyncResult.
					beginExecuteMethod( queryCallback, null );
				}
				catch( Exception e )
				{
					// A failure while starting the Core call is offered to UnhandledException
					// handlers with the current retry count.
					ErrorResultAction action = this.HandleException( e, taskRetryAttempt.Count );
					if( action == ErrorResultAction.Retry )
					{
						taskRetryAttempt.Increment();
						// Retry runs the same front task again, subject to the throttle delay.
						m_taskScheduler.Restart( taskId );
					}
					else if( action == ErrorResultAction.Throw )
					{
						// Throw builds an AsyncResult tagged with the exception call id and
						// completes it through queryCallback, so the exception goes through
						// EndExecute and reaches the caller in the result tuple like an End
						// failure.
						AsyncResult exceptionResult = new AsyncResult( ExecuteExceptionCallId, queryCallback, null );
						if( isCompletedSynchronously )
						{
							exceptionResult.StartSync( e );
						}
						else
						{
							exceptionResult.StartAsync( e );
						}
					}
					else
					{
						// Any other action rethrows on the current thread; a
						// DataSourceProviderException is first wrapped in a new one.
						if( e is DataSourceProviderException )
							throw new DataSourceProviderException( "An unhandled exception was raised by the DataSourceProvider. Refer to the InnerException for more information.", e );

						throw;
					}
				}
			};

			// Queueing may run the task inline, so the flag is cleared only after Enqueue returns;
			// later completions are treated as asynchronous.
			m_taskScheduler.Enqueue( taskId, task );
			isCompletedSynchronously = false;

			return asyncResult;
		}

		/// <summary>
		/// Gets the query result or the error, asks the handlers what to do with an error, then
		/// either restarts the task or removes it from the queue and delivers a (result, exception)
		/// tuple unless the task was canceled.
		/// </summary>
		private void EndExecute( Action<object> sendResultMethod, Func<IAsyncResult, object> endExecuteMethod, IAsyncResult asyncResult, IAsyncResult taskId, RetryAttempt taskRetryAttempt )
		{
			object queryResult = null;
			Exception exception = null;

			// A synthetic exception result from the task's catch block carries the exception
			// itself instead of a Core result.
			if( asyncResult.UseCallId( ExecuteExceptionCallId ) )
			{
				exception = asyncResult.GetCallResult<Exception>();
			}
			else
			{
				try
				{
					queryResult = endExecuteMethod( asyncResult );
				}
				catch( Exception e )
				{
					exception = e;
				}
			}

			bool retry = false;
			if( exception != null )
			{
				ErrorResultAction action = this.HandleException( exception, taskRetryAttempt.Count );
				if( action == ErrorResultAction.Retry )
				{
					taskRetryAttempt.Increment();
					retry = true;
				}
				else if( action != ErrorResultAction.Throw )
				{
					if( exception is DataSourceProviderException )
						throw new DataSourceProviderException( "An unhandled exception was raised by the DataSourceProvider. Refer to the InnerException for more information.", exception );

					throw new DataInternalException( exception );
				}
			}

			// Checked after error handling, so a canceled task is never restarted even when Retry
			// was chosen.
			bool isCanceled = m_taskScheduler.IsCanceled( taskId );
			if( retry && !isCanceled )
			{
				m_taskScheduler.Restart( taskId );
				return;
			}

			// Removing the task also starts the next one in the queue when this task was at the
			// front.
			m_taskScheduler.Dequeue( taskId );

			if( !isCanceled )
			{
				sendResultMethod( new Tuple<object, Exception>( queryResult, exception ) );
			}
		}

		/// <summary>
		/// Counts retries for one task and stops at int.MaxValue instead of overflowing.
		/// </summary>
		class RetryAttempt
		{
			internal RetryAttempt()
			{
				this.Count = 0;
			}

			internal int Count
			{
				get;
				private set;
			}

			internal void Increment()
			{
				if( this.Count == int.MaxValue )
					return;

				this.Count++;
			}
		}

		/// <summary>
		/// One queue entry: the AsyncResult used as its id, the action that starts it, and a cancel
		/// flag that only ever goes from false to true.
		/// </summary>
		class ScheduleTask
		{
			internal ScheduleTask( IAsyncResult taskId, Action task )
			{
				if( taskId == null )
					throw new ArgumentNullException( "taskId" );

				if( task == null )
					throw new ArgumentNullException( "task" );

				this.Id = taskId;
				this.Task = task;
				this.IsCanceled = false;
			}

			internal IAsyncResult Id
			{
				get;
				private set;
			}

			internal Action Task
			{
				get;
				private set;
			}

			internal bool IsCanceled
			{
				get;
				private set;
			}

			internal void Cancel()
			{
				this.IsCanceled = true;
			}
		}

		/// <summary>
		/// Serial queue for a provider's queries: only the first entry is running and the next
		/// starts when it is dequeued. All queue access is done under m_lock, while tasks
		/// themselves run outside the lock.
		/// </summary>
		class TaskScheduler
		{
			/// <summary>
			/// Null when the provider does not implement IAsyncDataSourceProvider, which turns off
			/// the delay between requests.
			/// </summary>
			private IAsyncDataSourceProvider m_throttler;
			private LinkedList<ScheduleTask> m_queue = new LinkedList<ScheduleTask>();
			private object m_lock = new object();
			/// <summary>
			/// Tick count taken when the last task started; null until the first start, so the
			/// first request is never delayed.
			/// </summary>
			private int? m_lastTickCount;

			internal TaskScheduler( IAsyncDataSourceProvider throttler )
			{
				m_throttler = throttler;
			}

			/// <summary>
			/// LinkedList.First is null on an empty queue, so each caller checks the count first.
			/// </summary>
			private ScheduleTask CurrentTask
			{
				get { return m_queue.First.Value; }
			}

			private bool Contains( IAsyncResult taskId )
			{
				return this.Find( taskId ) != null;
			}

			/// <summary>
			/// Tasks are matched by reference to their IAsyncResult, not by equality.
			/// </summary>
			private static bool IsSameTask( ScheduleTask scheduledTask, IAsyncResult taskId )
			{
				return ( scheduledTask != null ) && object.ReferenceEquals( scheduledTask.Id, taskId );
			}

			private bool IsCurrentTask( IAsyncResult taskId )
			{
				if( m_queue.Count <= 0 )
					return false;

				return IsSameTask( CurrentTask, taskId );
			}

			private ScheduleTask Find( IAsyncResult taskId )
			{
				if( m_queue.Count <= 0 )
					return null;

				foreach( var scheduleTask in m_queue )
				{
					if( IsSameTask( scheduleTask, taskId ) )
						return scheduleTask;
				}

				return null;
			}

			/// <summary>
			/// Walks the whole list and removes every entry with this id, keeping the next node
			/// before removing the current one.
			/// </summary>
			private bool RemoveTask( IAsyncResult taskId )
			{
				if( m_queue.Count <= 0 )
					return false;

				bool found = false;
				var queueNode = m_queue.First;
				while( queueNode != null )
				{
					if( IsSameTask( queueNode.Value, taskId ) == true )
					{
						var next = queueNode.Next;
						m_queue.Remove( queueNode );
						found = true;
						//continue
						queueNode = next;
					}
					else
					{
						queueNode = queueNode.Next;
					}
				}
				return found;
			}

			/// <summary>
			/// Starts the first task that is not canceled, either at once or after the throttle
			/// delay.
			/// </summary>
			private void InvokeTask()
			{
				//----------------------------------
				//start the current task in the queue
				//----------------------------------
				Action startTask = delegate
				{
					Action task = null;

					// Canceled entries at the front are dropped here; the chosen task is read
					// under the lock but run after the lock is released.
					lock( m_lock )
					{
						while( m_queue.Count > 0 )
						{
							ScheduleTask scheduleTask = this.CurrentTask;
							if( scheduleTask.IsCanceled )
							{
								m_queue.RemoveFirst();
								continue;
							}
							task = scheduleTask.Task;
							break;
						}
					}
					if( task != null )
					{
						// The start time is recorded just before running, so the throttle is
						// measured between request starts.
						m_lastTickCount = Environment.TickCount;
						task();
					}
				};

				int delay = 0;
				// Delay is the remaining part of the interval. Example: a 500 ms interval with the
				// last start 200 ms ago gives 500 - 200 = 300 ms; a last start 600 ms ago gives
				// -100, which starts at once.
				if( ( m_throttler != null ) && m_lastTickCount.HasValue )
				{
					int interval = Convert.ToInt32( ( m_throttler.QueryRequestInterval.TotalMilliseconds ) );
					int currentTickCount = Environment.TickCount;
					delay = interval - ( currentTickCount - m_lastTickCount.Value );
				}

				//--------------------------------------
				//no interval between 2 query requests
				//--------------------------------------
				if( delay <= 0 )
				{
					startTask();
				}
				else
				{
					// A one-shot DispatcherTimer: the handler stops it before starting the task,
					// so it fires only once.
					DispatcherTimer delayQueryRequest = new DispatcherTimer();
					delayQueryRequest.Interval = new TimeSpan( 0, 0, 0, 0, delay );
					delayQueryRequest.Tick += delegate( object sender, EventArgs e )
					{
						DispatcherTimer timer = ( DispatcherTimer )sender;
						timer.Stop();

						//--Start the requested query
						startTask();
					};
					delayQueryRequest.Start();
				}
			}

			internal bool Enqueue( IAsyncResult taskId, Action task )
			{
				if( taskId == null )
					throw new ArgumentNullException( "taskId" );
				if( task == null )
					throw new ArgumentNullException( "task" );

				bool startRequired = false;

				lock( m_lock )
				{
					// A task id already in the queue is refused and false is returned, so a query
					// cannot be queued twice.
					if( this.Contains( taskId ) )
						return false;

					var scheduleTask = new ScheduleTask( taskId, task );
					m_queue.AddLast( scheduleTask );
					// Only the entry that makes the queue non-empty starts it; later entries wait
					// until Dequeue reaches them.
					startRequired = m_queue.Count == 1;
				}

				if( startRequired )
				{
					this.InvokeTask();
				}

				return true;
			}

			/// <summary>
			/// Runs the front task again after a retry; the task must be the current one, or
			/// InvalidOperationException is thrown.
			/// </summary>
			internal bool Restart( IAsyncResult taskId )
			{
				//---------------------------
				//stoping the current task in the queue
				//---------------------------
				lock( m_lock )
				{
					if( ( taskId == null ) || ( m_queue.Count <= 0 ) )
						return false;

					if( this.IsCurrentTask( taskId ) == false )
						throw new InvalidOperationException( "An attempt was made to restart a task that has not been started yet." );

					var scheduleTask = this.CurrentTask;

					// Removing and then adding at the front leaves the task first in the queue and
					// drops any duplicate entries of it.
					this.RemoveTask( taskId );

					//requeuing the current task
					m_queue.AddFirst( scheduleTask );
				}

				this.InvokeTask();

				return true;
			}

			/// <summary>
			/// Removes the task; when it was the front entry and others remain, the next one is
			/// started outside the lock.
			/// </summary>
			internal bool Dequeue( IAsyncResult taskId )
			{
				bool isCurrentTask = false;
				bool success = false;
				bool hasPendingTask = false;

				lock( m_lock )
				{
					if( ( taskId == null ) || ( m_queue.Count <= 0 ) )
						return false;

					isCurrentTask = object.ReferenceEquals( this.CurrentTask.Id, taskId );
					success = this.RemoveTask( taskId );
					hasPendingTask = ( isCurrentTask && ( m_queue.Count > 0 ) );
				}

				//---------------------------
				//start the current task in the queue
				//---------------------------
				if( hasPendingTask )
				{
					this.InvokeTask();
				}

				return success;
			}

			/// <summary>
			/// An id that is null or no longer queued counts as canceled, so EndExecute drops
			/// results for tasks that are gone.
			/// </summary>
			internal bool IsCanceled( IAsyncResult taskId )
			{
				if( taskId == null )
					return true;

				lock( m_lock )
				{
					var scheduledTask = this.Find( taskId );
					return ( scheduledTask != null ) ? scheduledTask.IsCanceled : true;
				}
			}

			/// <summary>
			/// Only flags the entry; it stays queued until InvokeTask skips it or the task's own
			/// EndExecute dequeues it.
			/// </summary>
			internal bool Cancel( IAsyncResult taskId )
			{
				if( taskId == null )
					return false;

				lock( m_lock )
				{
					var scheduledTask = this.Find( taskId );
					if( scheduledTask != null )
					{
						scheduledTask.Cancel();
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Initializes the DataSourceProvider.
		/// </summary>
		protected virtual void Initialize()
		{
		}

		/// <summary>
		/// Binds the provider to one Dispatcher: a second call with another dispatcher throws, and
		/// a repeated call with the same one does nothing.
		/// </summary>
		internal void Init( Dispatcher dispatcher )
		{
			if( dispatcher == null )
				throw new ArgumentNullException( "dispatcher" );
			if( ( m_dispatcher != null ) && ( m_dispatcher != dispatcher ) )
				throw new DataInternalException();
			if( m_isInitialized == true )
				return;

			m_dispatcher = dispatcher;
			m_synchonizationContext = new DispatcherSynchronizationContext( dispatcher );
			// Passing the provider as an optional IAsyncDataSourceProvider lets the scheduler
			// throttle only those providers.
			m_taskScheduler = new TaskScheduler( this as IAsyncDataSourceProvider );

			//call an initialize function so that derived classes can perform initialization using Dispatcher. 
			//By default, this function is empty.
			this.Initialize();

			m_isInitialized = true;
		}

		/// <summary>
		/// "." means the element itself; any other name is resolved as a member path on
		/// ElementType, and the result is false when it cannot be resolved.
		/// </summary>
		internal virtual bool FindElementMemberType( string memberName, out Type type )
		{
			type = null;

			//from current elementType
			Type elementType = this.ElementType;

			//get element type
			if( memberName == "." )
			{
				type = elementType;
				return true;
			}

			//from implicit type
			type = ComplexStringHelper.GetExpressionTypeFromString( memberName, elementType );
			return ( type != null );
		}

		/// <summary>
		/// Throwing version used where a name must exist; a null name throws ArgumentNullException.
		/// </summary>
		internal Type GetElementMemberType( string memberName )
		{
			if( memberName == null )
				throw new ArgumentNullException( "memberName" );

			Type type;
			if( this.FindElementMemberType( memberName, out type ) )
				return type;

			throw new ArgumentException( "The specified member name does not exist.", "memberName" );
		}

		internal bool TryGetElementMemberType( string memberName, out Type type )
		{
			type = null;
			return this.FindElementMemberType( memberName, out type );
		}
		#region Wrapping data objects

		internal RawDataItem WrapDataObject( object item )
		{
			if( item == null )
				throw new ArgumentNullException( "item" );

			RawDataItem result;
			if( TryWrapDataObject( item, out result ) == false )
				throw new DataInternalException();

			return result;
		}

		/// <summary>
		/// Accepts either a raw element or an existing RawDataItem; the wrapper is reused, while a
		/// raw element gets a new RawDataItem each call. The data must be an instance of
		/// ElementType or a subclass; otherwise, and for null, the result is false.
		/// </summary>
		internal virtual bool TryWrapDataObject( object item, out RawDataItem dataItem )
		{
			if( item != null )
			{
				dataItem = item as RawDataItem;
				var unwrappedItem = ( dataItem != null ) ? dataItem.Data : item;
				if( this.IsOfElementType( unwrappedItem ) )
				{
					if( dataItem == null )
					{
						dataItem = new RawDataItem( item );
					}

					return true;
				}
			}

			dataItem = null;
			return false;
		}

		internal object UnwrapDataObject( RawDataItem dataItem )
		{
			if( dataItem == null )
				throw new ArgumentNullException( "dataItem" );

			object result;
			if( TryUnwrapDataObject( dataItem, out result ) == false )
				throw new DataInternalException();

			return result;
		}

		/// <summary>
		/// Returns the wrapped object only when it is an instance of ElementType.
		/// </summary>
		internal virtual bool TryUnwrapDataObject( RawDataItem dataItem, out object item )
		{
			if( dataItem != null )
			{
				var unwrappedItem = dataItem.Data;
				if( this.IsOfElementType( unwrappedItem ) )
				{
					item = unwrappedItem;
					return true;
				}
			}

			item = null;
			return false;
		}

		/// <summary>
		/// Method to unwrap a RawDataItem into an external item supplied by the DataItemProvider specified implementation.
		/// </summary>
		/// <param name="dataItem">The item to unwrap.</param>
		/// <returns>The specified DataItemProvider-provided data type that represents RawDataItem</returns>
		internal object UnwrapLayer( RawDataItem dataItem )
		{
			if( dataItem == null )
				throw new ArgumentNullException( "dataItem" );

			object result;
			if( TryUnwrapLayer( dataItem, out result ) == false )
				throw new DataInternalException( "The item cannot be retrieved." );

			return result;
		}

		/// <summary>
		/// Default is a plain unwrap; derived providers override it to map a RawDataItem to their
		/// own kind of external item.
		/// </summary>
		internal virtual bool TryUnwrapLayer( RawDataItem dataItem, out object item )
		{
			return TryUnwrapDataObject( dataItem, out item );
		}

		/// <summary>
		/// Lazy sequence: wrapping, and any DataInternalException for a wrong-typed item, happens
		/// when the caller enumerates.
		/// </summary>
		private IEnumerable<RawDataItem> WrapDataObjects( IEnumerable items )
		{
			if( items != null )
			{
				foreach( var item in items )
				{
					yield return this.WrapDataObject( item );
				}
			}
		}

		private CountQueryResult WrapDataObjectQueryResult( CountQueryResult queryResult )
		{
			//no item to wrap
			return queryResult;
		}

		private DataQueryResult WrapDataObjectQueryResult( DataQueryResult queryResult )
		{
			if( queryResult == null )
				return queryResult;

			// The wrapped data stays lazy, so enumerating it twice creates new wrappers for raw
			// items each time.
			var data = this.WrapDataObjects( queryResult.Data );
			return new DataQueryResult( data, queryResult.InlineCount, queryResult.TotalCount );
		}

		private GroupCountQueryResult WrapDataObjectQueryResult( GroupCountQueryResult queryResult )
		{
			//no item to wrap
			return queryResult;
		}
		
		private StatQueryResult WrapDataObjectQueryResult( StatQueryResult queryResult )
		{
			//no item to wrap
			return queryResult;
		}

		/// <summary>
		/// Items that cannot be wrapped are dropped silently; a description whose item already
		/// equals its wrapper is passed on unchanged.
		/// </summary>
		private IEnumerable<ItemChangedDescription> WrapDataObjectItemsChangedDescription( IEnumerable<ItemChangedDescription> itemsChanged )
		{
			if( itemsChanged != null )
			{
				foreach( ItemChangedDescription itemChanged in itemsChanged )
				{
					object item = itemChanged.Item;
					RawDataItem dataItem;
					if( this.TryWrapDataObject( item, out dataItem ) )
					{
						yield return object.Equals( item, dataItem ) ? itemChanged : itemChanged.CreateWithNewItem( dataItem );
					}
				}
			}
		}

		/// <summary>
		/// ItemChanged events use the items-changed constructor; every other action carries wrapped
		/// new and old item lists.
		/// </summary>
		private DataSourceChangedEventArgs WrapDataObjectEventArgs( DataSourceChangedEventArgs eventArgs )
		{
			//wrapped object: provider's implementation is only aware of internal data
			DataSourceChangedAction action = eventArgs.Action;
			IEnumerable<RawDataItem> newItems = this.WrapDataObjects( eventArgs.NewItems );
			IEnumerable<RawDataItem> oldItems = this.WrapDataObjects( eventArgs.OldItems );
			IEnumerable<ItemChangedDescription> itemsChanged = this.WrapDataObjectItemsChangedDescription( eventArgs.ItemsChanged );

			//encapsulate raw data items
			DataSourceChangedEventArgs wrappedEventArgs;
			if( action == DataSourceChangedAction.ItemChanged )
			{
				wrappedEventArgs = new DataSourceChangedEventArgs( itemsChanged );
			}
			else
			{
				wrappedEventArgs = new DataSourceChangedEventArgs( action, newItems.Cast<object>(), oldItems.Cast<object>() );
			}

			return wrappedEventArgs;
		}

		/// <summary>
		/// Each element must be a RawDataItem, or the cast in the loop throws; each one is then
		/// unwrapped through UnwrapLayer, which throws when it cannot be unwrapped.
		/// </summary>
		private IEnumerable<object> UnwrapLayer( IEnumerable items )
		{
			if( items != null )
			{
				foreach( RawDataItem item in items )
				{
					yield return this.UnwrapLayer( item );
				}
			}
		}

		private CountQueryParameters UnwrapLayer( CountQueryParameters queryParameters )
		{
			//no item to unwrap
			return queryParameters;
		}

		/// <summary>
		/// Only an item jump carries an item; its RawDataItem is replaced by the unwrapped object,
		/// and new parameters are built only when that object differs.
		/// </summary>
		private DataQueryParameters UnwrapLayer( DataQueryParameters queryParameters )
		{
			//unwrap item
			if( queryParameters.ItemJump == null )
				return queryParameters;

			RawDataItem dataItem = ( RawDataItem )queryParameters.ItemJump.Item;
			object item = this.UnwrapLayer( dataItem );
			if( object.Equals( item, dataItem ) )
				return queryParameters;

			ItemJumpRequest wrappedItemJump = new ItemJumpRequest( item );
			return new DataQueryParameters( queryParameters.Take, queryParameters.Skip, queryParameters.Sort, queryParameters.Filter, wrappedItemJump, queryParameters.Jump );
		}

		private GroupCountQueryParameters UnwrapLayer( GroupCountQueryParameters queryParameters )
		{
			//no item to unwrap
			return queryParameters;
		}
		
		private StatQueryParameters UnwrapLayer( StatQueryParameters queryParameters )
		{
			//no item to unwrap
			return queryParameters;
		}
		
		/// <summary>
		/// Each description's item must be a RawDataItem that can be unwrapped, or this throws when
		/// enumerated.
		/// </summary>
		private IEnumerable<ItemChangedDescription> UnwrapLayer( IEnumerable<ItemChangedDescription> itemsChanged )
		{
			if( itemsChanged != null )
			{
				foreach( ItemChangedDescription itemChanged in itemsChanged )
				{
					RawDataItem dataItem = ( RawDataItem )itemChanged.Item;
					object item = this.UnwrapLayer( dataItem );
					yield return object.Equals( item, dataItem ) ? itemChanged : itemChanged.CreateWithNewItem( dataItem );
				}
			}
		}
		#endregion
		
		/// <summary>
		/// Null is never of the element type; subclass instances are accepted.
		/// </summary>
		private bool IsOfElementType( object item )
		{
			return ( item != null ) && this.ElementType.IsAssignableFrom( item.GetType() );
		}

		/// <summary>
		/// Guards against one StatFunction instance taking part in two calculations at the same
		/// time.
		/// </summary>
		internal virtual void CheckIfStatFunctionIsInCalculation( StatFunction statFunction )
		{
			if( ( statFunction != null ) && statFunction.InCalculation )
				throw new DataInternalException();
		}

		internal virtual void SetStatFunctionCalculationState( StatFunction statFunction, bool inCalculation )
		{
			if( statFunction == null )
				return;

			if( inCalculation )
			{
				statFunction.StartCalculation();
			}
			else
			{
				statFunction.EndCalculation();
			}
		}

		/// <summary>
		/// Wraps a stat Begin method: reset the function and load any cached prerequisite results,
		/// mark it in calculation, then call. If any step throws, the flag is cleared before
		/// rethrowing so the function can be used again.
		/// </summary>
		private Func<AsyncCallback, object, IAsyncResult> CreateBeginExecuteStatQuery( Func<StatQueryParameters, AsyncCallback, object, IAsyncResult> method, StatQueryParameters queryParameters, StatFunction statFunction, IDictionary<StatFunction, StatResult> statResults )
		{
			return delegate( AsyncCallback cb, object st )
			{
				try
				{
					PreparePrerequisiteFunctions( statFunction, statResults );
					this.SetStatFunctionCalculationState( statFunction, true );
					return method( queryParameters, cb, st );
				}
				catch( Exception )
				{
					this.SetStatFunctionCalculationState( statFunction, false );
					throw;
				}
			};
		}

		/// <summary>
		/// Wraps a stat End method so every error becomes a StatResult holding the exception, and
		/// the in-calculation flag is always cleared.
		/// </summary>
		private Func<IAsyncResult, StatQueryResult> CreateEndExecuteStatQuery( Func<IAsyncResult, StatQueryResult> method, StatFunction statFunction )
		{
			return delegate( IAsyncResult iar )
			{
				try
				{
					return method( iar );
				}
				catch( Exception e )
				{
					return new StatQueryResult( new StatResult( e ) );
				}
				finally
				{
					this.SetStatFunctionCalculationState( statFunction, false );
				}
			};
		}

		/// <summary>
		/// Sends a native stat query through BeginExecute, so it is queued and throttled like any
		/// other query and ends with the stat call id.
		/// </summary>
		private IAsyncResult StartNativeStatQuery( StatQueryParameters queryParameters, StatFunction statFunction, IDictionary<StatFunction, StatResult> statResults, AsyncCallback callback, object state )
		{
			var beginMethod = this.CreateBeginExecuteStatQuery( this.BeginExecuteStatQueryCore, queryParameters, statFunction, statResults );
			var endMethod = this.CreateEndExecuteStatQuery( this.EndExecuteStatQueryCore, statFunction );
			Func<IAsyncResult, object> getResult = delegate( IAsyncResult iar )
			{
				return endMethod( iar );
			};

			return this.BeginExecute( ExecuteStatQueryCallId, beginMethod, getResult, callback, state );
		}

		/// <summary>
		/// Not queued itself: the outer AsyncResult chains to the prerequisite run, whose single
		/// sub-queries each go through the queue. The result is packed as a (result, error) tuple
		/// because EndExecuteStatQueryInternal reads that shape.
		/// </summary>
		private IAsyncResult StartPrerequisiteStatQuery( StatQueryParameters queryParameters, StatFunction statFunction, AsyncCallback callback, object state )
		{
			var asyncResult = new AsyncResult( ExecuteStatQueryCallId, callback, state );

			// Null results mean the preparation step only resets the target function, since
			// nothing is cached yet.
			var beginMethod = this.CreateBeginExecuteStatQuery( this.BeginExecuteStatQueryPrerequisiteFunctions, queryParameters, statFunction, null );
			var endMethod = this.CreateEndExecuteStatQuery( this.EndExecuteStatQueryPrerequisiteFunctions, statFunction );
			Func<AsyncResult, IAsyncResult, DependentCallResult> completeResultization = delegate( AsyncResult par, IAsyncResult iar )
			{
				StatQueryResult result;
				Exception error;
				try
				{
					result = endMethod( iar );
					error = null;
				}
				catch( Exception e )
				{
					result = null;
					error = e;
				}

				return new DependentCallResult( new Tuple<object, Exception>( result, error ) );
			};

			asyncResult.Start( beginMethod, completeResultization );
			return asyncResult;
		}

		/// <summary>
		/// Queries the target's queryable functions in order, with the same sort and filters,
		/// caching each result by equivalence. The list holds prerequisites before the functions
		/// that need them and the target last. Example: a target T with non-native prerequisites P1
		/// and P2 gives [P1, P2, T]; P1 and P2 are queried, and T is then computed from their
		/// cached results.
		/// </summary>
		private IAsyncResult BeginExecuteStatQueryPrerequisiteFunctions( StatQueryParameters queryParameters, AsyncCallback callback, object state )
		{
			var asyncResult = new AsyncResult( ExecuteStatQueryPrerequisiteFunctionsCallId, callback, state );

			var statFunction = queryParameters.Function.StatFunction;
			var queryableStatFunctions = new List<StatFunction>();
			// If any part of the dependency tree can be neither queried nor derived, the request
			// fails before anything is queued.
			if( this.GetQueryableStatFunctions( statFunction, queryableStatFunctions ) == false )
			{
				throw new DataInternalException( "The StatFunction isn't supported by the DataSourceProvider." );
			}

			var statResults = new Dictionary<StatFunction, StatResult>( new StatFunctionEqualityComparer() );
			var remainingQueries = new Queue<Tuple<StatFunction, StatQueryParameters>>();
			foreach( StatFunction queryableStatFunction in queryableStatFunctions )
			{
				StatQueryParameters prerequisiteQueryParameters = new StatQueryParameters( new StatRequest( queryableStatFunction ), queryParameters.Sort, queryParameters.Filter, queryParameters.FilterGroup );
				remainingQueries.Enqueue( new Tuple<StatFunction, StatQueryParameters>( queryableStatFunction, prerequisiteQueryParameters ) );
			}

			// Starts the function at the head of the queue without removing it; the end step
			// removes it once its result is in.
			Func<AsyncCallback, object, IAsyncResult> beginGetStatValue = delegate( AsyncCallback cb, object st )
			{
				var tuple = remainingQueries.Peek();
				StatFunction nextStatFunction = tuple.Item1;
				// The target is skipped here because the wrapper from CreateBeginExecuteStatQuery
				// has already marked it in calculation, and the check would throw.
				if( nextStatFunction != statFunction )
				{
					this.CheckIfStatFunctionIsInCalculation( nextStatFunction );
				}

				this.InitializeStatFunction( nextStatFunction );
				return this.BeginExecuteNativeStatQuery( tuple.Item2, nextStatFunction, statResults, cb, st );
			};

			Func<AsyncResult, IAsyncResult, DependentCallResult> endGetStatValue = null;
			endGetStatValue = delegate( AsyncResult par, IAsyncResult iar )
			{
				StatQueryResult statQueryResult = this.EndExecuteNativeStatQuery( iar );
				StatResult statResult = statQueryResult.Result;

				// A null StatResult ends the chain early with that result.
				if( statResult == null )
					return new DependentCallResult( statQueryResult );

				// When a sub-query completes asynchronously, every result cached so far is flagged
				// as an estimate.
				if( iar.CompletedSynchronously == false )
				{
					foreach( var res in statResults.Values )
					{
						res.IsEstimate = true;
					}
				}

				var nextStatFunction = remainingQueries.Dequeue().Item1;
				statResults.Add( nextStatFunction, statResult );
				// The target is compared by reference: it is the same instance that was placed
				// last in the list.
				if( nextStatFunction == statFunction )
				{
					//-- This was our last remaining query.
					return new DependentCallResult( statQueryResult );
				}

				//-- There were other peending remaining queries
				return new DependentCallResult( null, beginGetStatValue, endGetStatValue );
			};

			asyncResult.Start( beginGetStatValue, endGetStatValue );
			return asyncResult;
		}

		private StatQueryResult EndExecuteStatQueryPrerequisiteFunctions( IAsyncResult asyncResult )
		{
			asyncResult.ValidateCallEnd( ExecuteStatQueryPrerequisiteFunctionsCallId );
			return asyncResult.GetCallResult<StatQueryResult>();
		}

		/// <summary>
		/// Uses the cache when it can: an equivalent function already computed is returned at once;
		/// a function that needs no accumulation and whose prerequisites are all cached is computed
		/// locally; any other function becomes a queued native query.
		/// </summary>
		private IAsyncResult BeginExecuteNativeStatQuery( StatQueryParameters queryParameters, StatFunction statFunction, IDictionary<StatFunction, StatResult> statResults, AsyncCallback callback, object state )
		{
			var asyncResult = new AsyncResult( ExecuteNativeStatQueryCallId, callback, state );

			StatResult cachedStatResult;
			if( statResults.TryGetValue( statFunction, out cachedStatResult ) == false )
			{
				var prerequisiteFunctions = statFunction.PrerequisiteFunctions;
				if( ( statFunction.RequiresAccumulation == false )
					&& ( prerequisiteFunctions != null ) && ( prerequisiteFunctions.Length > 0 )
					&& prerequisiteFunctions.Select( pf => statResults.ContainsKey( pf ) ).All( result => result ) )
				{
					//-- All prerequisite results are cached
					try
					{
						PreparePrerequisiteFunctions( statFunction, statResults );

						//-- Calculate result from all prerequisite values.
						cachedStatResult = statFunction.GetResult();
					}
					catch( Exception e )
					{
						// A local computation error becomes a StatResult holding the exception
						// instead of being thrown.
						cachedStatResult = new StatResult( e );
					}

					asyncResult.StartSync( new StatQueryResult( cachedStatResult ) );
				}
				else
				{
					// The nested query ends through EndExecuteStatQueryInternal, which turns
					// errors into StatResults.
					asyncResult.Start(
						( cb, st ) => this.StartNativeStatQuery( queryParameters, statFunction, statResults, cb, st ),
							( par, iar ) => new DependentCallResult( this.EndExecuteStatQueryInternal( iar ) ) );
				}
			}
			else
			{
				asyncResult.StartSync( new StatQueryResult( cachedStatResult ) );
			}

			return asyncResult;
		}

		private StatQueryResult EndExecuteNativeStatQuery( IAsyncResult asyncResult )
		{
			asyncResult.ValidateCallEnd( ExecuteNativeStatQueryCallId );
			return asyncResult.GetCallResult<StatQueryResult>();
		}


		/// <summary>
		/// Runs only once per function instance: validates it, then passes the type of each source
		/// property, with nullable structs unwrapped, as its accumulation types.
		/// </summary>
		private void InitializeStatFunction( StatFunction statFunction )
		{
			if( statFunction == null )
				return;

			if( statFunction.IsInitialized == false )
			{
				statFunction.Validate();

				var sourcePropertyNames = statFunction.GetSourcePropertyNames();
				IEnumerable<Type> accumulationTypes = sourcePropertyNames
				  .Select( spn => new { spn, type = this.GetElementMemberType( spn ) } )
				  .Select( a => DataUtils.IsNullableStruct( a.type ) ? Nullable.GetUnderlyingType( a.type ) : a.type );

				statFunction.InitializeAccumulationTypes( accumulationTypes.ToArray() );
			}
		}

		/// <summary>
		/// Always resets the function; when results are supplied it loads its prerequisite values
		/// in declared order, first rethrowing any stored exception.
		/// </summary>
		private static void PreparePrerequisiteFunctions( StatFunction statFunction, IDictionary<StatFunction, StatResult> statResults )
		{
			statFunction.Reset();

			if( statResults != null )
			{
				StatResult[] prerequisiteValues = GetPrerequisiteValues( statFunction, statResults );
				if( ( prerequisiteValues != null ) && ( prerequisiteValues.Length > 0 ) )
				{
					//check for exception
					for( int i = 0; i < prerequisiteValues.Length; i++ )
					{
						if( prerequisiteValues[ i ].Value is Exception )
						{
							throw ( Exception )prerequisiteValues[ i ].Value;
						}
					}

					statFunction.InitializePrerequisites( prerequisiteValues );
				}
			}
		}

		//Make sure that all the nested prerequisites can be calculated and return their list.
		//It's recursive.
		private bool GetQueryableStatFunctions( StatFunction targetStatFunction, IList<StatFunction> queryableStatFunctions )
		{
			if( targetStatFunction == null )
				return false;

			IEqualityComparer<StatFunction> equalityComparer = new StatFunctionEqualityComparer();

			//-- Check if the StatFunction has not already been recorded.
			if( queryableStatFunctions.Contains( targetStatFunction, equalityComparer ) == false )
			{
				//-- Check if the stat function can be calculated natively on the data source provider.
				if( this.IsStatFunctionSupportedNatively( targetStatFunction ) )
				{
					queryableStatFunctions.Add( targetStatFunction );
				}
				else
				{
					//-- Check if the stat function can be calculated al part of another StatFunction
					var prerequisiteFunctions = targetStatFunction.PrerequisiteFunctions;
					// A non-native function needs prerequisites, and if it also needs accumulation
					// it must still be supported for its source types.
					if( ( prerequisiteFunctions == null ) || ( prerequisiteFunctions.Length <= 0 ) ||
						( targetStatFunction.RequiresAccumulation && ( this.IsStatFunctionSupported( targetStatFunction ) == false ) ) )
					{
						return false;
					}

					// Check if the related prerequisites are queryable or not.
					foreach( StatFunction prerequisiteStatFunction in prerequisiteFunctions )
					{
						if( this.GetQueryableStatFunctions( prerequisiteStatFunction, queryableStatFunctions ) == false )
							return false;
					}

					queryableStatFunctions.Add( targetStatFunction );
				}
			}

			return true;
		}

		/// <summary>
		/// Returns results in the same order as PrerequisiteFunctions, or null when there are none;
		/// a missing cached result throws DataInternalException.
		/// </summary>
		private static StatResult[] GetPrerequisiteValues( StatFunction targetStatFunction, IDictionary<StatFunction, StatResult> statResults )
		{
			var prerequisiteFunctions = targetStatFunction.PrerequisiteFunctions;
			if( ( prerequisiteFunctions != null ) && ( prerequisiteFunctions.Length > 0 ) )
			{
				var result = new StatResult[ prerequisiteFunctions.Length ];
				for( int i = 0; i < prerequisiteFunctions.Length; i++ )
				{
					var statFunction = prerequisiteFunctions[ i ];
					StatResult statResult;
					if( statResults.TryGetValue( statFunction, out statResult ) == false )
					{
						throw new DataInternalException();
					}

					result[ i ] = statResult;
				}

				return result;
			}

			return null;
		}

		/// <summary>
		/// Checks that every leaf of a filter tree uses an operator supported for its member's
		/// type; a single failing leaf makes the whole result false.
		/// </summary>
		private class CanFilterByVisitor : FilterExpressionVisitor
		{
			/// <summary>
			/// Null until a leaf has been visited, then true or false; once false, every further
			/// visit returns at once.
			/// </summary>
			private Nullable<bool> m_result;

			private Func<string, Type> m_getElementMemberType;
			private Func<Type, IEnumerable<FilterOperator>> m_getSupportedFilterOperators;

			internal CanFilterByVisitor( FilterExpressionBase expression, Func<string, Type> getElementMemberType, Func<Type, IEnumerable<FilterOperator>> getSupportedFilterOperators )
				: base( expression )
			{
				if( getElementMemberType == null )
					throw new ArgumentNullException( "getElementMemberType" );

				if( getSupportedFilterOperators == null )
					throw new ArgumentNullException( "getSupportedFilterOperators" );

				m_getElementMemberType = getElementMemberType;
				m_getSupportedFilterOperators = getSupportedFilterOperators;
			}

			internal bool Result
			{
				get
				{
					if( m_result.HasValue == false )
						this.Visit();

					// A tree with no leaf leaves the result null, which reads as false.
					return m_result.GetValueOrDefault( false );
				}
			}

			protected override void Initialize()
			{
				m_result = null;
				base.Initialize();
			}

			protected internal override void Visit( FilterExpression expression )
			{
				if( m_result.GetValueOrDefault( true ) == false )
					return;

				try
				{
					// An unknown member name throws inside the try and counts as unsupported.
					var memberType = m_getElementMemberType( expression.MemberName );
					m_result = m_getSupportedFilterOperators( memberType ).Contains( expression.FilterOperator );
				}
				catch( Exception )
				{
					m_result = false;
				}
			}

			/// <summary>
			/// And and Or are checked the same way: each child must be supported, whatever the
			/// operator.
			/// </summary>
			protected internal override void Visit( AndFilterExpression expression )
			{
				this.Visit( ( FilterExpressionOperator )expression );
			}

			protected internal override void Visit( OrFilterExpression expression )
			{
				this.Visit( ( FilterExpressionOperator )expression );
			}

			protected internal override void Visit( NotFilterExpression expression )
			{
				if( m_result.GetValueOrDefault( true ) == false )
					return;

				this.Visit( expression.ChildExpression );
			}

			/// <summary>
			/// Stops at the first child that leaves the result false.
			/// </summary>
			private void Visit( FilterExpressionOperator expression )
			{
				if( m_result.GetValueOrDefault( true ) == false )
					return;

				foreach( var childExpression in expression.ChildExpressions )
				{
					var result = m_result;
					if( ( result.GetValueOrDefault() == false ) && result.HasValue )
						return;

					this.Visit( childExpression );
				}
			}
		}

		/// <summary>
		/// Compares stat functions by equivalence, so distinct but equivalent instances share one
		/// cached result.
		/// </summary>
		private class StatFunctionEqualityComparer : IEqualityComparer<StatFunction>
		{
			public int GetHashCode( StatFunction obj )
			{
				if( obj == null )
					return 0;

				return obj.GetEquivalenceKey();
			}

			public bool Equals( StatFunction x, StatFunction y )
			{
				return StatFunction.AreEquivalents( x, y );
			}
		}

		#region START: Public Event Raise API
		/// <summary>
		/// Notify that the DataSource has been changed.
		/// </summary>
		public void NotifyReset()
		{
			// Raises a Reset event through InvalidateData and OnInvalidateData, both of which
			// derived classes can override.
			this.InvalidateData();
		}

		/// <summary>
		/// Notify that one item has been added to the DataSource.
		/// </summary>
		public void NotifyItemsAdded( object itemAdded )
		{
			// A single null item throws, while a null or empty collection in the overload below is
			// ignored.
			if( itemAdded == null )
				throw new ArgumentNullException( "itemAdded" );

			this.NotifyItemsAdded( new[] { itemAdded } );
		}

		/// <summary>
		/// Notify that one or more items have been added to the DataSource.
		/// </summary>
		public void NotifyItemsAdded( IEnumerable itemsAdded )
		{
			if( itemsAdded == null )
				return;

			var items = itemsAdded.Cast<object>();
			if( !items.Any() )
				return;

			this.OnDataObjectsAdded( items );
		}

		/// <summary>
		/// Notify that one item has been removed from the DataSource.
		/// </summary>
		public void NotifyItemsRemoved( object itemRemoved )
		{
			if( itemRemoved == null )
				throw new ArgumentNullException( "itemRemoved" );

			this.NotifyItemsRemoved( new[] { itemRemoved } );
		}

		/// <summary>
		/// Notify that one or more items have been removed from the DataSource.
		/// </summary>
		public void NotifyItemsRemoved( IEnumerable itemsRemoved )
		{
			if( itemsRemoved == null )
				return;

			// Items that cannot be wrapped, such as null or items of another type, are skipped;
			// the rest are unwrapped again before the event is built, and are wrapped once more
			// when it is raised.
			var items = new List<RawDataItem>();
			foreach( object item in itemsRemoved )
			{
				RawDataItem dataItem;
				if( this.TryWrapDataObject( item, out dataItem ) )
				{
					//a added item would be wrapped, a removed item should also be wrapped already
					items.Add( dataItem );
				}
			}

			// The sequence is lazy, so it is unwrapped again each time it is enumerated: once by
			// Any here and again inside the event path.
			IEnumerable<object> removedItems = this.UnwrapLayer( items );
			if( removedItems.Any() )
			{
				this.OnDataObjectsRemoved( removedItems );
			}
		}

		/// <summary>
		/// Notify that the item provided has been changed and need to be refreshed.
		/// </summary>
		/// <param name="itemChanged">Item that has changed.</param>
		public void NotifyItemsChanged( ItemChangedDescription itemChanged )
		{
			// Unlike the added and removed overloads, a null single item is ignored rather than
			// rejected.
			if( itemChanged != null )
			{
				this.NotifyItemsChanged( new[] { itemChanged } );
			}
		}

		/// <summary>
		/// Notify that the item provided has been changed and need to be refreshed.
		/// </summary>
		/// <param name="itemsChanged">Items that have changed.</param>
		public void NotifyItemsChanged( IEnumerable<ItemChangedDescription> itemsChanged )
		{
			if( ( itemsChanged == null ) || !itemsChanged.Any() )
				return;

			//wrapped object: provider's implementation is only aware of internal data
			var wrappedItemsChanged = this.WrapDataObjectItemsChangedDescription( itemsChanged );
			this.InvalidateDataItem( wrappedItemsChanged );
		}
		#endregion

		#region START: Public Events API
		/// <summary>
		/// Generates the DataSourceChanged event.
		/// </summary>
		protected virtual void OnInvalidateData()
		{
			this.OnDataSourceChanged( new DataSourceChangedEventArgs( DataSourceChangedAction.Reset ) );
		}

		/// <summary>
		/// Generates the DataSourceChanged event for an item notification
		/// </summary>
		/// <param name="itemsChanged">The items that have been changed.</param>
		protected virtual void OnInvalidateDataObjects( IEnumerable<ItemChangedDescription> itemsChanged )
		{
			this.OnDataSourceChanged( new DataSourceChangedEventArgs( itemsChanged ) );
		}

		/// <summary>
		/// Generates the DataSourceChanged event for added items.
		/// </summary>
		/// <param name="itemsAdded">The items that have been added.</param>
		protected virtual void OnDataObjectsAdded( IEnumerable<object> itemsAdded )
		{
			// Items of another type are dropped, and no event is raised when none is left.
			var wrappedItemsAdded = new List<object>();
			foreach( object item in itemsAdded )
			{
				RawDataItem dataItem;
				if( this.TryWrapDataObject( item, out dataItem ) )
				{
					wrappedItemsAdded.Add( dataItem );
				}
			}

			if( wrappedItemsAdded.Count > 0 )
			{
				var eventArgs = new DataSourceChangedEventArgs( DataSourceChangedAction.Add, wrappedItemsAdded, null );
				this.OnDataSourceChanged( eventArgs );
			}
		}

		/// <summary>
		/// Generates the DataSourceChanged event for removed items
		/// </summary>
		/// <param name="itemsRemoved">The items that have been removed.</param>
		protected virtual void OnDataObjectsRemoved( IEnumerable<object> itemsRemoved )
		{
			// An empty sequence raises no event.
			if( itemsRemoved.Any() )
			{
				var eventArgs = new DataSourceChangedEventArgs( DataSourceChangedAction.Remove, null, itemsRemoved );
				this.OnDataSourceChanged( eventArgs );
			}
		}
		#endregion

		#region START: Internal Event Raise API
		/// <summary>
		/// Notifies when the DataSource has been changed.
		/// </summary>
		internal virtual void InvalidateData()
		{
			this.OnInvalidateData();
		}

		/// <summary>
		/// Notifies when a single DataSource item has been changed.
		/// </summary>
		/// <param name="item">The item that has been changed.</param>
		internal void InvalidateDataItem( RawDataItem item )
		{
			// A RawDataItem is treated as a single changed item and checked and unwrapped like the
			// batch overload.
			var itemChanged = new ItemChangedDescription( item );
			this.InvalidateDataItem( itemChanged );
		}

		internal void InvalidateDataItem( ItemChangedDescription itemChanged )
		{
			if( itemChanged == null )
				throw new ArgumentNullException( "itemChanged" );

			this.InvalidateDataItem( new[] { itemChanged } );
		}

		/// <summary>
		/// Notifies when a single or multiple DataSource items have been changed.
		/// </summary>
		/// <param name="itemsChanged">The items that have been changed.</param>
		internal virtual void InvalidateDataItem( IEnumerable<ItemChangedDescription> itemsChanged )
		{
			if( itemsChanged == null )
				throw new ArgumentNullException( "itemsChanged" );

			// The items are copied to a list first, so a lazy source is enumerated only once for
			// both the checks and the unwrap.
			List<ItemChangedDescription> items = itemsChanged.ToList();
			if( items.Count <= 0 )
				return;

			var elementType = this.ElementType;
			foreach( var item in items )
			{
				//the item needs to be a RawDataItem
				var dataItem = item.Item as RawDataItem;
				// Every description must hold a RawDataItem whose data is of the element type;
				// anything else throws DataInternalException.
				if( dataItem == null )
				{
					throw new DataInternalException();
				}
				//the item needs to containt an Of the good type
				if( !this.IsOfElementType( dataItem.Data ) )
				{
					throw new DataInternalException();
				}
			}

			//this item should already be wrapped
			IEnumerable<ItemChangedDescription> unwrappedItemsChanged = this.UnwrapLayer( items );
			this.OnInvalidateDataObjects( unwrappedItemsChanged );
		}
		#endregion
	}
}
