/*
 * Runs count and data queries against a WCF Data Services DataServiceQuery using the Begin/End
 * async pattern. Each request is built by layering sort, filter, skip and take operators onto the
 * stored query. Count queries ask for zero rows and read the response's total count. Data queries
 * gather every page by following server continuations through DataServiceContext, with a
 * PartialDataResult travelling as state through the steps to collect rows, the inline count and
 * the first error. The End methods rethrow that error, and counting is reported as available only
 * when the query URI requests $inlinecount=allpages.
 */
using System;
using System.Data.Services.Client;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Xceed.Silverlight.Data.Expressions;

namespace Xceed.Silverlight.Data
{
  public abstract class WcfDataServicesDataSourceProviderBase<TElement> : WcfDataServicesDataSourceProviderBase
  {
    #region Constants

    /// <summary>
    /// Each call id tags an AsyncResult so the matching End method can check that it received a
    /// result from its own Begin call.
    /// </summary>
    private static readonly Guid ExecuteCountQueryCallId
      = DataUtils.CreateCallId();

    private static readonly Guid ExecuteDataQueryCallId
      = DataUtils.CreateCallId();

    #endregion

    #region Private Members

    /// <summary>
    /// Set once in Initialize from the query URI; see IsCountingEnabled.
    /// </summary>
    private bool m_canCount;

    #endregion

    #region Constructors

    protected WcfDataServicesDataSourceProviderBase(DataServiceQuery<TElement> dataServiceQuery,
                                                    DataServiceContext dataServiceContext)
      : base(dataServiceContext)
    {
      if (dataServiceQuery == null)
        throw new ArgumentNullException("dataServiceQuery");

      this.Initialize(dataServiceQuery);
    }

    /// <summary>
    /// This constructor passes no DataServiceContext to the base; when DataServiceContext is null,
    /// a data query whose response has continuation pages ends with an error in HandleContinuation.
    /// </summary>
    internal WcfDataServicesDataSourceProviderBase(DataServiceQuery<TElement> dataServiceQuery)
    {
      if (dataServiceQuery == null)
        throw new ArgumentNullException("dataServiceQuery");

      this.Initialize(dataServiceQuery);
    }

    #endregion

    #region Public Properties

    public override bool CanCount
    {
      get
      {
        return m_canCount;
      }
    }

    protected DataServiceQuery<TElement> DataServiceQuery
    {
      get;
      private set;
    }

    #endregion

    #region Protected Methods

    protected internal sealed override Type ElementType
    {
      get
      {
        return this.DataServiceQuery.ElementType;
      }
    }

    #endregion

    #region Protected Members

    /// <summary>
    /// When a filter is present, a sort is applied before the Where, using the primary key if no
    /// sort was requested; with no filter the sort is skipped. Take(0) then requests no rows, so
    /// only the response's total count is read.
    /// </summary>
    protected virtual DataServiceQuery<TElement> GetDataServiceQuery(CountQueryParameters queryParameters)
    {
      DataServiceQuery<TElement> dataServiceQuery = this.DataServiceQuery;

      if (queryParameters.Filter != null)
      {
        // Order by the primary key fields added on the client side
        var sortRequest = queryParameters.Sort ?? new SortRequest(this.PrimaryKeyInfo);

        dataServiceQuery = WcfDataServicesDataSourceProviderBase<TElement>.OrderBy(dataServiceQuery, sortRequest);
        dataServiceQuery = WcfDataServicesDataSourceProviderBase<TElement>.Where(dataServiceQuery, queryParameters.Filter);
      }

      dataServiceQuery = (DataServiceQuery<TElement>)QueryableExtensions.Take(dataServiceQuery, 0);

      return dataServiceQuery;
    }

    /// <summary>
    /// Operators are applied as sort, filter, skip, then take, so paging works on the sorted,
    /// filtered set. When a filter is given without a sort, the primary key supplies the order.
    /// </summary>
    protected virtual DataServiceQuery<TElement> GetDataServiceQuery(DataQueryParameters queryParameters)
    {
      DataServiceQuery<TElement> dataServiceQuery = this.DataServiceQuery;

      dataServiceQuery = WcfDataServicesDataSourceProviderBase<TElement>.OrderBy(dataServiceQuery, queryParameters.Sort);

      if (queryParameters.Filter != null)
      {
        // Order by the primary key fields added on the client side 
        // append it to the already sorted request to be sure to always have a sort request
        if (queryParameters.Sort == null)
          dataServiceQuery = WcfDataServicesDataSourceProviderBase<TElement>.OrderBy(dataServiceQuery, new SortRequest(this.PrimaryKeyInfo));

        dataServiceQuery = WcfDataServicesDataSourceProviderBase<TElement>.Where(dataServiceQuery, queryParameters.Filter);
      }

      dataServiceQuery = WcfDataServicesDataSourceProviderBase<TElement>.Skip(dataServiceQuery, queryParameters.Skip);
      dataServiceQuery = WcfDataServicesDataSourceProviderBase<TElement>.Take(dataServiceQuery, queryParameters.Take);

      return dataServiceQuery;
    }

    protected override IAsyncResult BeginExecuteCountQuery(CountQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      // The query object is passed as its own async state so EndExecuteCountQuery can recover it
      // from the inner result and call EndExecute on it.
      var result = new AsyncResult(WcfDataServicesDataSourceProviderBase<TElement>.ExecuteCountQueryCallId, callback, state);
      var query = this.GetDataServiceQuery(queryParameters);

      result.Start(
        (cb, st) => query.BeginExecute(cb, query),
        null
      );

      return result;
    }

    protected override CountQueryResult EndExecuteCountQuery(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(WcfDataServicesDataSourceProviderBase<TElement>.ExecuteCountQueryCallId);

      var innerResult = asyncResult.GetLastAsyncResult<IAsyncResult>();
      var query = (DataServiceQuery<TElement>)innerResult.AsyncState;
      var response = (QueryOperationResponse)query.EndExecute(innerResult);

      if (response.Error != null)
        throw response.Error;

      // The total count of the zero-row response becomes the result; CountQueryResult throws if it
      // is negative.
      long count = response.TotalCount;

      return new CountQueryResult(count);
    }

    protected override IAsyncResult BeginExecuteDataQuery(DataQueryParameters queryParameters, AsyncCallback callback, object state)
    {
      var result = new AsyncResult(WcfDataServicesDataSourceProviderBase<TElement>.ExecuteDataQueryCallId, callback, state);
      var query = this.GetDataServiceQuery(queryParameters);
      // The PartialDataResult is the async state of the first request, and HandleContinuation
      // decides from that response whether more page requests are chained.
      var queryResult = new PartialDataResult(query);

      result.Start((cb, st) => query.BeginExecute(cb, queryResult), (par, iar) => this.HandleContinuation(iar));

      return result;
    }

    protected override DataQueryResult EndExecuteDataQuery(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(WcfDataServicesDataSourceProviderBase<TElement>.ExecuteDataQueryCallId);

      PartialDataResult queryResult = asyncResult.GetCallResult<PartialDataResult>();

      if (queryResult.Error != null)
        throw queryResult.Error;

      return new DataQueryResult(queryResult.Data, queryResult.InlineCount, null);
    }

    /// <summary>
    /// Ends the first page request: it stores the inline count, appends the rows, then either
    /// finishes or returns a dependent call that fetches the next page. A failure ends the chain
    /// with the error recorded rather than thrown, and EndExecuteDataQuery rethrows it.
    /// </summary>
    private DependentCallResult HandleContinuation(IAsyncResult asyncResult)
    {
      var queryResult = (PartialDataResult)asyncResult.AsyncState;
      DataServiceQuery<TElement> query = queryResult.DataServiceQuery;
      var response = (QueryOperationResponse<TElement>)query.EndExecute(asyncResult);

      if (response.Error != null)
      {
        queryResult.Error = response.Error;

        return new DependentCallResult(queryResult);
      }

      queryResult.InlineCount = WcfDataServicesDataSourceProviderBase<TElement>.GetInlineCount(response);
      queryResult.Data.AddRange(response);

      DataServiceQueryContinuation<TElement> continuation = response.GetContinuation();
      if (continuation == null)
      {
        return new DependentCallResult(queryResult);
      }

      // Continuation pages can only be fetched through DataServiceContext. Without one, a
      // DataInternalException is thrown and caught at once so it carries a stack trace, and the
      // result ends with that error and only the rows read so far.
      if (this.DataServiceContext == null)
      {
        try
        {
          throw new DataInternalException();
        }
        catch (Exception e)
        {
          queryResult.Error = e;
        }

        return new DependentCallResult(queryResult);
      }

      return new DependentCallResult(queryResult,
        (cb, st) => this.BeginExecuteDataContinuation(continuation, cb, st),
        (par, iar) => this.EndExecuteDataContinuation(iar));
    }

    private IAsyncResult BeginExecuteDataContinuation(DataServiceQueryContinuation<TElement> continuation, AsyncCallback callback, object state)
    {
      return this.DataServiceContext.BeginExecute(continuation, callback, state);
    }

    /// <summary>
    /// Handles each continuation page the same way as HandleContinuation, except that the inline
    /// count is not touched, so it keeps the value from the first page. Each further continuation
    /// chains another Begin/End pair until none remains.
    /// </summary>
    private DependentCallResult EndExecuteDataContinuation(IAsyncResult asyncResult)
    {
      var queryResult = (PartialDataResult)asyncResult.AsyncState;
      var response = (QueryOperationResponse<TElement>)this.DataServiceContext.EndExecute<TElement>(asyncResult);

      if (response.Error != null)
      {
        queryResult.Error = response.Error;

        return new DependentCallResult(queryResult);
      }

      queryResult.Data.AddRange(response);

      DataServiceQueryContinuation<TElement> continuation = response.GetContinuation();
      if (continuation == null)
      {
        return new DependentCallResult(queryResult);
      }

      return new DependentCallResult(queryResult,
        (cb, st) => this.BeginExecuteDataContinuation(continuation, cb, st),
        (par, iar) => this.EndExecuteDataContinuation(iar));
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// DataServiceQuery must be set here before ElementType or any query builder reads it.
    /// </summary>
    private void Initialize(DataServiceQuery<TElement> dataServiceQuery)
    {
      this.DataServiceQuery = dataServiceQuery;
      m_canCount = WcfDataServicesDataSourceProviderBase<TElement>.IsCountingEnabled(dataServiceQuery.RequestUri);
    }

    /// <summary>
    /// Returns TotalCount only when the executed query asked for inline counting; otherwise null,
    /// which EndExecuteDataQuery passes on as the count.
    /// </summary>
    private static long? GetInlineCount(QueryOperationResponse response)
    {
      if (WcfDataServicesDataSourceProviderBase<TElement>.IsCountingEnabled(response.Query.RequestUri))
      {
        return response.TotalCount;
      }

      return null;
    }

    /// <summary>
    /// Case-insensitive substring test on the query string: for example, "?$inlinecount=AllPages"
    /// matches, while a null URI or one without that option gives false.
    /// </summary>
    private static bool IsCountingEnabled(Uri uri)
    {
      return (uri != null) && (uri.Query.ToLowerInvariant().Contains("$inlinecount=allpages"));
    }

    private static DataServiceQuery<TElement> Take(DataServiceQuery<TElement> dataServiceQuery, TakeRequest request)
    {
      if (request == null)
        return dataServiceQuery;

      return (DataServiceQuery<TElement>)dataServiceQuery.Take(request.Count);
    }

    /// <summary>
    /// Queryable.Skip takes an int, so a long count is split into chunks of at most int.MaxValue;
    /// for example, 3,000,000,000 becomes Skip(2147483647) followed by Skip(852516353). A null or
    /// zero request adds no Skip.
    /// </summary>
    private static DataServiceQuery<TElement> Skip(DataServiceQuery<TElement> dataServiceQuery, SkipRequest request)
    {
      if ((request == null) || (request.Count == 0))
        return dataServiceQuery;

      IQueryable<TElement> queryable = dataServiceQuery;

      long remainingSkipCount = request.Count;

      while (remainingSkipCount > 0)
      {
        const long maxSkip = int.MaxValue;

        if (remainingSkipCount > maxSkip)
        {
          queryable = queryable.Skip(int.MaxValue);
          remainingSkipCount -= maxSkip;
        }
        else
        {
          queryable = queryable.Skip(Convert.ToInt32(remainingSkipCount));
          remainingSkipCount = 0;
        }
      }

      return (DataServiceQuery<TElement>)queryable;
    }

    /// <summary>
    /// Uses the nested ExpressionBuilder, whose tautology is null, so a filter that reduces to
    /// always-true adds no Where clause at all.
    /// </summary>
    private static DataServiceQuery<TElement> Where(DataServiceQuery<TElement> dataServiceQuery, FilterRequest request)
    {
      if (request == null)
        return dataServiceQuery;

      ExpressionBuilder builder = new ExpressionBuilder(request.Expression);
      var predExpression = builder.ToExpression<TElement>();

      if (predExpression == null)
        return dataServiceQuery;

      return (DataServiceQuery<TElement>)dataServiceQuery.Where(predExpression);
    }

    /// <summary>
    /// Builds one key selector per sort description with reflection, since the key type is only
    /// known at runtime. The first description uses OrderBy or OrderByDescending and later ones
    /// ThenBy or ThenByDescending, so sort priority follows the order of the descriptions.
    /// </summary>
    private static DataServiceQuery<TElement> OrderBy(DataServiceQuery<TElement> dataServiceQuery, SortRequest request)
    {
      if ((request == null) || (request.SortDescriptions.Count <= 0))
        return dataServiceQuery;

      bool first = true;
      IQueryable<TElement> queryable = dataServiceQuery;

      foreach (var sortDescription in request.SortDescriptions)
      {
        ParameterExpression p = Expression.Parameter(typeof(TElement), null);
        bool memIsIndexLookup;

        Expression expression = ComplexStringHelper.GetExpressionFromString(sortDescription.PropertyName, typeof(TElement), p, false, out memIsIndexLookup);

        var funcType = typeof(Func<,>).MakeGenericType(new Type[] { typeof(TElement), expression.Type });
        LambdaExpression selector = Expression.Lambda(funcType, expression, p);

        bool isAscending = sortDescription.Direction == System.ComponentModel.ListSortDirection.Ascending;

        //select the appropriate methodinfo for the next ordername -- either "thenby" or "thenbydescending"
        string methodName;

        if (first)
        {
          methodName = isAscending ? "OrderBy" : "OrderByDescending";
        }
        else
        {
          methodName = isAscending ? "ThenBy" : "ThenByDescending";
        }

        //insert the method call into the expression
        MethodInfo sortMethodInfo = null;
        // Picks the overload that has two generic arguments and two parameters, that is, the one
        // without an IComparer, and closes it over the element type and the key type.
        foreach (MethodInfo methodInfo in (typeof(Queryable)).GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
        {
          if (methodInfo.Name == methodName)
          {
            if (methodInfo.IsGenericMethod)
            {
              Type[] methodGenericArgs = methodInfo.GetGenericArguments();
              if (methodGenericArgs.Length == 2)
              {
                var gm = methodInfo.GetParameters();
                if (gm.Length == 2)
                {
                  sortMethodInfo = methodInfo.MakeGenericMethod(new Type[] { typeof(TElement), expression.Type });
                  break;
                }
              }
            }
          }
        }

        queryable = (IQueryable<TElement>)sortMethodInfo.Invoke(null, new object[] { queryable, selector });
        first = false;
      }

      return (DataServiceQuery<TElement>)queryable;
    }

    #endregion

    /// <summary>
    /// Accumulator shared by every page of one data query; Error keeps only the first error set, so
    /// a later failure does not overwrite it.
    /// </summary>
    private class PartialDataResult
    {
      #region Private Members

      private Exception m_error;
      private DataServiceQuery<TElement> m_dataServiceQuery;
      private System.Collections.Generic.List<TElement> m_data = new System.Collections.Generic.List<TElement>();

      #endregion

      #region Constructors
      internal PartialDataResult(DataServiceQuery<TElement> dataServiceQuery)
      {
        m_dataServiceQuery = dataServiceQuery;
      }

      #endregion

      #region Internal Properties

      internal Exception Error
      {
        get
        {
          return m_error;
        }
        set
        {
          if (m_error == null)
          {
            m_error = value;
          }
        }
      }

      internal System.Collections.Generic.List<TElement> Data
      {
        get
        {
          return m_data;
        }
      }

      internal long? InlineCount
      {
        get;
        set;
      }

      internal DataServiceQuery<TElement> DataServiceQuery
      {
        get
        {
          return m_dataServiceQuery;
        }
      }

      #endregion
    }


    /// <summary>
    /// Returning null as the tautology lets Where detect an always-true filter and leave the query
    /// unchanged.
    /// </summary>
    private class ExpressionBuilder : PredicateExpressionBuilder
    {
      #region Constructors

      internal ExpressionBuilder(FilterExpressionBase expression)
        : base(expression)
      {
      }

      #endregion

      #region Protected Methods

      protected override System.Linq.Expressions.Expression<Func<T, bool>> CreateTautology<T>()
      {
        return null;
      }

      #endregion
    }
  }
}
