using System;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Represents a base class that facilitates the implementation of a synchronous <see cref="IndexDataSourceProvider"/>.
  /// </summary>
  public abstract class SyncIndexDataSourceProvider : IndexDataSourceProvider
  {
    /// <summary>
    /// These ids are separate from those of the asynchronous provider's static fields. Each End
    /// method here accepts only a result made by its matching Begin method in this class.
    /// </summary>
    static readonly Guid ExecuteCountQueryCallId = DataUtils.CreateCallId();
    static readonly Guid ExecuteDataQueryCallId = DataUtils.CreateCallId();
    static readonly Guid ExecuteFindQueryCallId = DataUtils.CreateCallId();
    static readonly Guid ExecuteGroupCountQueryCallId = DataUtils.CreateCallId();
    static readonly Guid ExecuteStatQueryCallId = DataUtils.CreateCallId();

    #region Constructors

    /// <summary>
    /// Initializes an instance of the <see cref="SyncIndexDataSourceProvider"/> class.
    /// </summary>
    protected SyncIndexDataSourceProvider()
    {
    }

    #endregion

    #region Synchronous Query Methods

    /// <summary>
    /// When overridden in a derived class, executes a synchronous count query on a currently loaded count query.
    /// </summary>
    /// <param name="queryParameters">An object describing the properties of the query to execute.</param>
    /// <returns>The result of the query.</returns>
    protected abstract CountQueryResult ExecuteCountQuery( CountQueryParameters queryParameters );

    /// <summary>
    /// When overridden in a derived class, executes a synchronous data query on a currently loaded data query.
    /// </summary>
    /// <param name="queryParameters">An object describing the properties of the query to execute.</param>
    /// <returns>The <see cref="DataQueryResult"/> for the range of items.</returns>
    protected abstract DataQueryResult ExecuteDataQuery( DataQueryParameters queryParameters );

    /// <summary>
    /// When overridden in a derived class, executes a synchronous find query on a currently loaded find query.
    /// </summary>
    /// <param name="queryParameters">An object describing the properties of the query to execute.</param>
    /// <returns>The <see cref="FindQueryResult"/> for the index of the item.</returns>
    protected abstract FindQueryResult ExecuteFindQuery( FindQueryParameters queryParameters );

    /// <summary>
    /// When overridden in a derived class, executes a synchronous group count query on a currently loaded group count query.
    /// </summary>
    /// <param name="queryParameters">An object describing the properties of the query to execute.</param>
    /// <returns>The <see cref="GroupCountQueryResult"/> for the range of items with items count per group.</returns>
    protected abstract GroupCountQueryResult ExecuteGroupCountQuery( GroupCountQueryParameters queryParameters );

    /// <summary>
    /// When overridden in a derived class, executes a synchronous stats query on a currently loaded stat query.
    /// </summary>
    /// <param name="queryParameters">An object describing the properties of the query to execute.</param>
    /// <returns>The <see cref="StatQueryResult"/> for the calculated stat value of the type depending on <see cref="T:StatFunction"/>.</returns>
    protected abstract StatQueryResult ExecuteStatQuery( StatQueryParameters queryParameters );

    /// <summary>
    /// Sealed so that derived classes cannot claim to be asynchronous while every Begin method here
    /// completes before returning.
    /// </summary>
    internal sealed override bool IsAsynchronous
    {
      get 
      { 
        return false; 
      }
    }

    /// <summary>
    /// Caching and buffering are turned off. Unlike IsAsynchronous, these stay overridable.
    /// </summary>
    internal override bool IsCachingAllowed
    {
      get
      {
        return false;
      }
    }

    internal override bool IsBufferingAllowed
    {
      get
      {
        return false;
      }
    }

    internal sealed override IAsyncResult BeginExecuteCountQueryIndexed( CountQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      // The query runs on the caller's thread before the AsyncResult exists, so an exception
      // propagates directly out of Begin rather than out of End.
      var output = this.ExecuteCountQuery( queryParameters );
      var asyncResult = new AsyncResult( ExecuteCountQueryCallId, callback, state );
      // StartSync stores the finished result, so End only has to validate the id and read it back.
      asyncResult.StartSync( output );
      return ( asyncResult );
    }

    internal sealed override CountQueryResult EndExecuteCountQueryIndexed( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( ExecuteCountQueryCallId );

      return asyncResult.GetCallResult<CountQueryResult>();
    }

    internal sealed override IAsyncResult BeginExecuteDataQueryIndexed( DataQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      var output = this.ExecuteDataQuery( queryParameters );
      var asyncResult = new AsyncResult( ExecuteDataQueryCallId, callback, state );
      asyncResult.StartSync( output );
      return ( asyncResult );
    }

    internal sealed override DataQueryResult EndExecuteDataQueryIndexed( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( ExecuteDataQueryCallId );

      return asyncResult.GetCallResult<DataQueryResult>();
    }

    internal sealed override IAsyncResult BeginExecuteFindQueryIndexed( FindQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      var output = this.ExecuteFindQuery( queryParameters );
      var asyncResult = new AsyncResult( ExecuteFindQueryCallId, callback, state );
      asyncResult.StartSync( output );
      return ( asyncResult );
    }

    internal sealed override FindQueryResult EndExecuteFindQueryIndexed( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( ExecuteFindQueryCallId );

      return asyncResult.GetCallResult<FindQueryResult>();
    }

    internal sealed override IAsyncResult BeginExecuteGroupCountQueryIndexed( GroupCountQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      var output = this.ExecuteGroupCountQuery( queryParameters );
      var asyncResult = new AsyncResult( ExecuteGroupCountQueryCallId, callback, state );
      asyncResult.StartSync( output );
      return ( asyncResult );
    }

    internal sealed override GroupCountQueryResult EndExecuteGroupCountQueryIndexed( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( ExecuteGroupCountQueryCallId );

      return asyncResult.GetCallResult<GroupCountQueryResult>();
    }

    internal sealed override IAsyncResult BeginExecuteStatQueryIndexed( StatQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      StatQueryResult output;
      // Stat queries differ from the other queries: any exception is caught and carried inside the
      // StatResult. The caller therefore gets a result whose value is the error, not an exception.
      try
      {
        output = this.ExecuteStatQuery( queryParameters );
      }
      catch( Exception error )
      {
        output = new StatQueryResult( new Stats.StatResult( error ) );
      }

      var asyncResult = new AsyncResult( ExecuteStatQueryCallId, callback, state );
      asyncResult.StartSync( output );
      return ( asyncResult );
    }

    internal sealed override StatQueryResult EndExecuteStatQueryIndexed( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( ExecuteStatQueryCallId );

      return asyncResult.GetCallResult<StatQueryResult>();
    }

    #endregion
  }
}
