using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Base class for the classes that define the behavior used to query a data source
  /// through an asynchronous operation, using index-based queries.
  /// </summary>
  public abstract class AsyncIndexDataSourceProvider : IndexDataSourceProvider, IAsyncDataSourceProvider,
    IBufferConfigurable
  {
    /// <summary>
    /// Zero means no delay is requested between query requests; the value is only stored here and
    /// read by whoever schedules the queries.
    /// </summary>
    private TimeSpan m_queryRequestInterval = TimeSpan.Zero;
    /// <summary>
    /// Every provider starts with a dynamic buffer configuration, so BufferConfiguration is
    /// non-null unless a caller sets it to null.
    /// </summary>
    private BufferConfiguration m_bufferConfiguration  = new DynamicBufferConfiguration();

    /// <summary>
    /// Initializes a new instance of the <see cref="AsyncIndexDataSourceProvider"/> class.
    /// </summary>
    protected AsyncIndexDataSourceProvider()
      : base()
    {
    }

    /// <summary>
    /// Gets or sets the query request interval.
    /// </summary>
    /// <value>The interval to delay between query requests.</value>
    public TimeSpan QueryRequestInterval
    {
      get
      {
        return this.m_queryRequestInterval;
      }
      set
      {
        this.m_queryRequestInterval = value;
      }
    }

    /// <summary>
    /// Gets or sets the buffer(s) configuration to use for the caching and buffering of 
    /// data queried from the data source.
    /// </summary>
    /// <value>A <see cref="BufferConfiguration"/> value that indicates the buffer(s) configuration to use.</value>
    public BufferConfiguration BufferConfiguration
    {
      get
      {
        return this.m_bufferConfiguration;
      }
      set
      {
        // Assigning the same instance again leaves the field untouched; there is no change
        // notification either way.
        if( value != m_bufferConfiguration )
        {
          this.m_bufferConfiguration = value;
        }
      }
    }

    /// <summary>
    /// Sealed so that no derived provider can report itself as synchronous while its queries run
    /// through Begin/End pairs.
    /// </summary>
    internal sealed override bool IsAsynchronous
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Caching and buffering are both allowed for every asynchronous index provider, which lets the
    /// configured buffers hold pages ahead of and behind the last query.
    /// </summary>
    internal override bool IsCachingAllowed
    {
      get
      {
        return true;
      }
    }

    internal override bool IsBufferingAllowed
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The indexed Begin/End overrides are sealed and only forward to the protected abstract pairs
    /// below, so a derived class implements the query logic in one place. A result from one Begin
    /// must be passed to the End of the same query kind.
    /// </summary>
    internal sealed override IAsyncResult BeginExecuteCountQueryIndexed(CountQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      return this.BeginExecuteCountQuery(queryParameters, callback, state);
    }

    internal sealed override CountQueryResult EndExecuteCountQueryIndexed(IAsyncResult asyncResult)
    {
      return this.EndExecuteCountQuery(asyncResult);
    }

    internal sealed override IAsyncResult BeginExecuteDataQueryIndexed(DataQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      return this.BeginExecuteDataQuery(queryParameters, callback, state);
    }

    internal sealed override DataQueryResult EndExecuteDataQueryIndexed(IAsyncResult asyncResult)
    {
      return this.EndExecuteDataQuery(asyncResult);
    }

    internal sealed override IAsyncResult BeginExecuteFindQueryIndexed(FindQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      return this.BeginExecuteFindQuery(queryParameters, callback, state);
    }

    internal sealed override FindQueryResult EndExecuteFindQueryIndexed(IAsyncResult asyncResult)
    {
      return this.EndExecuteFindQuery(asyncResult);
    }

    internal sealed override IAsyncResult BeginExecuteGroupCountQueryIndexed(GroupCountQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      return this.BeginExecuteGroupCountQuery(queryParameters, callback, state);
    }

    internal sealed override GroupCountQueryResult EndExecuteGroupCountQueryIndexed(IAsyncResult asyncResult)
    {
      return this.EndExecuteGroupCountQuery(asyncResult);
    }

    internal sealed override IAsyncResult BeginExecuteStatQueryIndexed(StatQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      return this.BeginExecuteStatQuery(queryParameters, callback, state);
    }

    internal sealed override StatQueryResult EndExecuteStatQueryIndexed(IAsyncResult asyncResult)
    {
      return this.EndExecuteStatQuery(asyncResult);
    }


    #region Data Source Methods

    /// <summary>
    /// Method invoked to execute the provider's count query against the underlying data
    /// source in an asynchronous manner.
    /// </summary>
    /// <param name="queryParameters">An <see cref="CountQueryParameters"/> object that contains 
    /// information about how to execute the query.</param>
    /// <param name="callback">AsyncCallback The callback invoked when the operation has completed.</param>
    /// <param name="state">An object containing state information.</param>
    /// <returns>IAsyncResult An object that implements the <see cref="IAsyncResult"/> interface and that holds
    /// information about the data query operation.</returns>
    protected abstract IAsyncResult BeginExecuteCountQuery(CountQueryParameters queryParameters, 
      AsyncCallback callback, object state);

    /// <summary>
    /// Extracts the result of the count query operation that was started with an invocation 
    /// to BeginExecuteCountQuery.
    /// </summary>
    /// <param name="asyncResult">An <see cref="CountQueryResult"/> object that contains the result 
    /// of the count query operation.</param>
    /// <returns>CountQueryResult The number of items or groups resulting from the query operation</returns>
    protected abstract CountQueryResult EndExecuteCountQuery(IAsyncResult asyncResult);


    /// <summary>
    /// Method invoked to execute the provider's data query against the underlying data
    /// source in an asynchronous manner.
    /// </summary>
    /// <param name="queryParameters">An <see cref="DataQueryParameters"/> object that contains 
    /// information about how to execute the query.</param>
    /// <param name="callback">AsyncCallback The callback invoked when the operation has completed.</param>
    /// <param name="state">An object containing state information.</param>
    /// <returns>IAsyncResult An object that implements the IAsyncResult interface and that holds
    /// information about the data query operation.</returns>
    /// <remarks>
    /// The result returned by this method can indicate the totatal number of items in the data source. This
    /// information is used to optimize the data loading strategy by limiting the amount of data buffered ahead or behind
    /// the last data query. For more information about how data is buffered when interacting with an indexable
    /// data source, see the <see cref="IndexDataSourceProvider"/> class.
    /// </remarks>
    /// <seealso cref="IndexDataSourceProvider"/>
    protected abstract IAsyncResult BeginExecuteDataQuery(DataQueryParameters queryParameters, 
      AsyncCallback callback, object state);

    /// <summary>
    /// Extracts the result of the query operation that was started with an invocation 
    /// to BeginExecuteDataQuery.
    /// </summary>
    /// <param name="asyncResult">An <see cref="DataQueryResult"/> object that contains the result 
    /// of the query operation.</param>
    /// <returns>DataQueryResult The query operation's result as an array of item.</returns>
    protected abstract DataQueryResult EndExecuteDataQuery(IAsyncResult asyncResult);

    /// <summary>
    /// Method invoked to execute the provider's data query for find operations against the 
    /// underlying data source in an asynchronous manner.
    /// </summary>
    /// <param name="queryParameters">An <see cref="FindQueryParameters"/> object that contains 
    /// information about how to execute the query.</param>
    /// <param name="callback">AsyncCallback The callback invoked when the operation has completed.</param>
    /// <param name="state">An object containing state information.</param>
    /// <returns>IAsyncResult An object that implements the IAsyncResult interface and that holds
    /// information about the data query operation.</returns>
    protected abstract IAsyncResult BeginExecuteFindQuery(FindQueryParameters queryParameters,
      AsyncCallback callback, object state);

    /// <summary>
    /// Extracts an external item or group description as a <see cref="ExternalDataItemInfo"/> object
    /// from the result returned by the find operation started with BeginExecuteFindQuery.
    /// </summary>
    /// <param name="asyncResult">The result of the find operation, holding an item in the case
    /// if was found.</param>
    /// <returns>FindQueryResult The found external item or group description</returns>
    /// <remarks>The method returns null if the item was not found.</remarks>
    protected abstract FindQueryResult EndExecuteFindQuery(IAsyncResult asyncResult);

    /// <summary>
    /// Method invoked to execute the provider's group count query against the underlying data
    /// source in an asynchronous manner.
    /// </summary>
    /// <param name="queryParameters">An <see cref="GroupCountQueryParameters"/> object that contains 
    /// information about how to execute the query.</param>
    /// <param name="callback">AsyncCallback The callback invoked when the operation has completed.</param>
    /// <param name="state">An object containing state information.</param>
    /// <returns>IAsyncResult An object that implements the IAsyncResult interface and that holds
    /// information about the group count query operation.</returns>
    protected abstract IAsyncResult BeginExecuteGroupCountQuery(GroupCountQueryParameters queryParameters, 
      AsyncCallback callback, object state);

    /// <summary>
    /// Extracts the result of the group count query operation that was started with an invocation 
    /// to BeginExecuteGroupCountQuery.
    /// </summary>
    /// <param name="asyncResult">An <see cref="GroupCountQueryResult"/> object that contains the result 
    /// of the query operation.</param>
    /// <returns>GroupCountQueryResult The group result.</returns>
    protected abstract GroupCountQueryResult EndExecuteGroupCountQuery(IAsyncResult asyncResult);

    /// <summary>
    /// Executes the provider's statistic query against the underlying data
    /// source in an asynchronous manner.
    /// </summary>
    /// <param name="queryParameters">An <see cref="StatQueryParameters"/> object that contains 
    /// information about how to execute the query.</param>
    /// <param name="callback">AsyncCallback The callback invoked when the operation has completed.</param>
    /// <param name="state">An object containing state information.</param>
    /// <returns>IAsyncResult An object that implements the <see cref="IAsyncResult"/> interface and that holds
    /// information about the stat query operation.</returns>
    protected abstract IAsyncResult BeginExecuteStatQuery(StatQueryParameters queryParameters,
      AsyncCallback callback, object state);

    /// <summary>
    /// Extracts the result of the stat query operation that was started with an invocation 
    /// to BeginExecuteStatQuery.
    /// </summary>
    /// <param name="asyncResult">An <see cref="StatQueryResult"/> object that contains the result 
    /// of the count query operation.</param>
    /// <returns>StatQueryResult The result of the query operation.</returns>
    protected abstract StatQueryResult EndExecuteStatQuery(IAsyncResult asyncResult);

    #endregion Data Source Methods
  }
}
