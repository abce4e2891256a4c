/*
 * Base for data sources that answer queries synchronously while exposing the Begin/End pattern the
 * data layer expects. Each Begin method runs the derived Execute method immediately on the calling
 * thread. It then wraps the result in an AsyncResult completed through StartSync and returns it.
 * The matching End method validates the call id and reads back the stored result. The provider
 * reports filtering, skipping and sorting as supported, and it turns off asynchronous execution,
 * caching and buffering.
 */
using System;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  public abstract class SyncDataSourceProvider : DataSourceProvider
  {
    /// <summary>
    /// One id per query kind, created once. Each AsyncResult is tagged with its kind, and the
    /// matching End method passes the same id to ValidateCallEnd.
    /// </summary>
    private static readonly Guid ExecuteCountQueryCallId = DataUtils.CreateCallId();
    private static readonly Guid ExecuteDataQueryCallId = DataUtils.CreateCallId();
    private static readonly Guid ExecuteGroupCountQueryCallId = DataUtils.CreateCallId();
    private static readonly Guid ExecuteStatQueryCallId = DataUtils.CreateCallId();

    #region Construction / Destruction

    protected SyncDataSourceProvider()
    {
    }
    #endregion

    #region Operation Support

    #region public bool CanFilter {get;} OverriddenProperty MEMBER

    public override bool CanFilter
    {
      get
      {
        return true;
      }
    }
    #endregion

    #region public bool CanSkip {get;} OverriddenProperty MEMBER

    public override bool CanSkip
    {
      get
      {
        return true;
      }
    }
    #endregion

    #region internal sealed override bool CanSort {get;} OverriddenProperty MEMBER

    /// <summary>
    /// Sealed, so derived providers cannot turn sorting off.
    /// </summary>
    internal sealed override bool CanSort
    {
      get
      {
        return true;
      }
    }
    #endregion

    #endregion

    #region Execution

    #region internal sealed override bool IsAsynchronous {get;} OverriddenProperty MEMBER

    /// <summary>
    /// Sealed as false, which keeps every derived provider synchronous.
    /// </summary>
    internal sealed override bool IsAsynchronous
    {
      get
      {
        return false;
      }
    }
    #endregion

    #endregion

    #region Internal Cache Support

    #region internal override bool IsCachingAllowed {get;} OverriddenProperty MEMBER

    internal override bool IsCachingAllowed
    {
      get
      {
        return false;
      }
    }
    #endregion

    #endregion

    #region Internal In-Flight Data Buffering Support

    #region internal override bool IsBufferingAllowed {get;} OverriddenProperty MEMBER

    internal override bool IsBufferingAllowed
    {
      get
      {
        return false;
      }
    }
    #endregion

    #endregion

    #region Protected Core Query Overrides

    /// <summary>
    /// The query runs before the AsyncResult exists, so an exception from ExecuteCountQuery reaches
    /// the caller of Begin rather than surfacing through End.
    /// </summary>
    internal override IAsyncResult BeginExecuteCountQueryCore( CountQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      // query
      var queryResult = this.ExecuteCountQuery( queryParameters );

      // create result
      var asyncResult = new AsyncResult( SyncDataSourceProvider.ExecuteCountQueryCallId, callback, state );
      // Completes the call synchronously with the query result, which End later reads back with
      // GetCallResult.
      asyncResult.StartSync( queryResult );

      return asyncResult;
    }

    internal override CountQueryResult EndExecuteCountQueryCore( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( SyncDataSourceProvider.ExecuteCountQueryCallId );

      // Reads back the value stored by StartSync as the expected result type.
      var retVal = asyncResult.GetCallResult<CountQueryResult>();

      return retVal;
    }

    /// <summary>
    /// Derived classes do the actual work here, and it runs on the thread that called Begin.
    /// </summary>
    protected abstract CountQueryResult ExecuteCountQuery( CountQueryParameters queryParameters );


    internal override IAsyncResult BeginExecuteDataQueryCore( DataQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      // query
      var queryResult = this.ExecuteDataQuery( queryParameters );

      // create result
      var asyncResult = new AsyncResult( SyncDataSourceProvider.ExecuteDataQueryCallId, callback, state );
      asyncResult.StartSync( queryResult );

      return asyncResult;
    }

    internal override DataQueryResult EndExecuteDataQueryCore( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( SyncDataSourceProvider.ExecuteDataQueryCallId );

      var retVal = asyncResult.GetCallResult<DataQueryResult>();

      return retVal;
    }

    protected abstract DataQueryResult ExecuteDataQuery( DataQueryParameters queryParameters );


    internal override IAsyncResult BeginExecuteGroupCountQueryCore( GroupCountQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      // query
      var queryResult = this.ExecuteGroupCountQuery( queryParameters );

      // create result
      var asyncResult = new AsyncResult( SyncDataSourceProvider.ExecuteGroupCountQueryCallId, callback, state );
      asyncResult.StartSync( queryResult );

      return asyncResult;
    }

    internal override GroupCountQueryResult EndExecuteGroupCountQueryCore( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( SyncDataSourceProvider.ExecuteGroupCountQueryCallId );

      var retVal = asyncResult.GetCallResult<GroupCountQueryResult>();

      return retVal;
    }

    protected abstract GroupCountQueryResult ExecuteGroupCountQuery( GroupCountQueryParameters queryParameters );


    internal override IAsyncResult BeginExecuteStatQueryCore( StatQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      // query
      StatQueryResult queryResult;
      // Unlike the other queries, a failing stat query doesn't throw from Begin. The exception is
      // wrapped in a StatResult and returned as an ordinary result.
      try
      {
        queryResult = this.ExecuteStatQuery( queryParameters );
      }
      catch( Exception ex )
      {
        queryResult = new StatQueryResult( new StatResult( ex ) );
      }

      // create result
      var asyncResult = new AsyncResult( SyncDataSourceProvider.ExecuteStatQueryCallId, callback, state );
      asyncResult.StartSync( queryResult );

      return asyncResult;
    }

    internal override StatQueryResult EndExecuteStatQueryCore( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( SyncDataSourceProvider.ExecuteStatQueryCallId );

      var retVal = asyncResult.GetCallResult<StatQueryResult>();

      return retVal;
    }

    /// <summary>
    /// An exception thrown here reaches the caller as a StatResult that carries it.
    /// </summary>
    protected abstract StatQueryResult ExecuteStatQuery( StatQueryParameters queryParameters );

    #endregion                          
  }
}
