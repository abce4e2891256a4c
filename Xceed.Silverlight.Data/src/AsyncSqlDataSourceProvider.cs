using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Base class for the classes that define the behavior used to query a SQL-based data 
  /// source in an asynchronous manner.
  /// </summary>
  public abstract class AsyncSqlDataSourceProvider : AsyncDataSourceProvider
  {
    /// <summary>
    /// This id tags results produced by the count shortcut in BeginExecuteStatQuery so that
    /// EndExecuteStatQuery can tell them apart from BeginGetStatResult results.
    /// </summary>
    private static readonly Guid ExecuteStatQueryCallId = DataUtils.CreateCallId();

    /// <summary>
    /// Initializes a new instance of the <see cref="AsyncSqlDataSourceProvider"/> class.
    /// </summary>
    protected AsyncSqlDataSourceProvider()
      : base()
    {
    }

    /// <summary>
    /// A value that indicates whether the provider supports skipping over any number 
    /// of items during a query.
    /// </summary>
    /// <value>True if skipping is supported, false if not.</value>
    public override bool CanSkip
    {
      get 
      { 
        return true; 
      }
    }

    /// <summary>
    /// A value that indicates whether the provider supports the filtering 
    /// in the underlying data source.
    /// </summary>
    /// <value>True if filtering is supported, false if not.</value>
    public sealed override bool CanFilter
    {
      get 
      { 
        return true; 
      }
    }

    /// <summary>
    /// A value that indicates whether the provider supports indicating the number of items
    /// in the underlying data source.
    /// </summary>
    /// <value>True if queries for item count is supported, false if not.</value>
    public sealed override bool CanFilterGroup
    {
      get 
      { 
        return false; 
      }
    }

    /// <summary>
    /// A value that indicates whether the provider supports jumping to a specific position
    /// within the data source.
    /// </summary>
    /// <value>True if jumping is supported, false if not.</value>
    public sealed override bool CanJump
    {
      get 
      { 
        return false; 
      }
    }

    /// <summary>
    /// A value that indicates whether the provider supports finding a specific item
    /// within the data source.
    /// </summary>
    /// <value>True if finding a specific item is supported, false if not.</value>
    public sealed override bool CanJumpToItem
    {
      get 
      { 
        return false; 
      }
    }

    /// <summary>
    /// A value that indicates whether the provider supports queries for the item
    /// count.
    /// </summary>
    /// <value>True if queries for item count is supported, false if not.</value>
    public override bool CanCount
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// A value that indicates whether the provider supports group count.
    /// </summary>
    /// <value>True if group count is supported, false if not.</value>
    public sealed override bool CanGroupCount
    {
      get 
      { 
        return false; 
      }
    }

    /// <summary>
    /// A value that indicates whether the provider supports the calculation of 
    /// statistics in the underlying data source.
    /// </summary>
    /// <value>True if statistics calculation is supported, false if not.</value>
    public override bool CanCalculateStats
    {
      get
      {
        // Statistics follow CanCount, so a derived class that enables counting also enables the
        // count statistic.
        return this.CanCount;
      }
    }

    internal override bool CanFilterPredicate
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// A null filter request or expression reaches BeginCount as a null filter, meaning no
    /// filtering.
    /// </summary>
    protected sealed override IAsyncResult BeginExecuteCountQuery(CountQueryParameters queryParameters,
      AsyncCallback callback, object state)
    {
      SqlFilterExpressionResult filter = 
        this.GetSqlFilterExpression(queryParameters.Filter);

      return this.BeginCount(filter, callback, state);
    }

    protected sealed override CountQueryResult EndExecuteCountQuery(IAsyncResult asyncResult)
    {
      return this.EndCount(asyncResult);
    }

    protected sealed override IAsyncResult BeginExecuteDataQuery(DataQueryParameters queryParameters, 
      AsyncCallback callback,
      object state)
    {
      // A missing sort, skip or take becomes an empty sort, skip 0 and take 0; the derived
      // BeginGetData decides what a take of 0 means.
      IEnumerable<SortDescription> sortOrder = 
        queryParameters.Sort != null ? queryParameters.Sort.SortDescriptions : Enumerable.Empty<SortDescription>();
      long skipCount = queryParameters.Skip != null ? queryParameters.Skip.Count : 0L;
      int takeCount = queryParameters.Take != null ? queryParameters.Take.Count : 0;
      SqlFilterExpressionResult filter = 
        this.GetSqlFilterExpression(queryParameters.Filter);

      return this.BeginGetData(takeCount, skipCount, sortOrder, filter, callback, state);
    }

    protected sealed override DataQueryResult EndExecuteDataQuery(IAsyncResult asyncResult)
    {
      return this.EndGetData(asyncResult);
    }

    protected sealed override IAsyncResult BeginExecuteGroupCountQuery(GroupCountQueryParameters queryParameters, 
      AsyncCallback callback, object state)
    {
      // CanGroupCount is always false here, so group count queries are not expected to reach this
      // method.
      throw new NotSupportedException();
    }

    protected sealed override GroupCountQueryResult EndExecuteGroupCountQuery(IAsyncResult asyncResult)
    {
      throw new NotSupportedException();
    }

    protected sealed override IAsyncResult BeginExecuteStatQuery(StatQueryParameters queryParameters, AsyncCallback callback,
      object state)
    {
      SqlFilterExpressionResult filter;

      StatFunction statFunction = queryParameters.Function.StatFunction;

      // use the count query if supported
      CountFunction countFunction = queryParameters.Function.StatFunction as CountFunction;

      FilterRequest sourceFilterRequest = queryParameters.Filter;

      // A count statistic with CanCount true is turned into a plain count query with a filter
      // adjusted for nulls. Other statistics, and counts when CanCount is false, go to
      // BeginGetStatResult.
      if( ( countFunction != null ) && ( this.CanCount ) )
      {
        // A missing filter request is treated as no filtering.
        FilterExpressionBase sourceFilterExpression = 
          sourceFilterRequest != null ? sourceFilterRequest.Expression : null;
        // Single() throws unless the count function names exactly one source property.
        string memberName = countFunction.GetSourcePropertyNames().Single();

        Type memberType = this.GetElementMemberType(memberName);
        bool isNullableType = DataUtils.IsNullableType(memberType);

        // include or exclude nulls
        if( isNullableType == true )
        {
          if( countFunction.IncludeNullValues == true )
          {
            // Including nulls ORs "member == null" with the caller's filter, so null rows count
            // even when the filter would reject them. Example: filter "Age > 30" becomes "Age ==
            // null OR Age > 30".
            FilterExpression includeNullsExpression = new FilterExpression(memberName, FilterOperator.Equal, null);

            if( sourceFilterExpression != null )
            {
              sourceFilterExpression = new OrFilterExpression(
                   new FilterExpressionBase[] { includeNullsExpression, sourceFilterExpression });
            }
            else
              sourceFilterExpression = includeNullsExpression;
          }
          else
          {
            // Excluding nulls ANDs "member != null" with the caller's filter, which leaves only
            // non-null rows the filter accepts.
            FilterExpression excludeNullsExpression = new FilterExpression(memberName, FilterOperator.NotEqual, null);

            if( sourceFilterExpression != null )
            {
              sourceFilterExpression = new AndFilterExpression(
                    new FilterExpressionBase[] { excludeNullsExpression, sourceFilterExpression });
            }
            else
              sourceFilterExpression = excludeNullsExpression;
          }
        }

        filter = this.GetSqlFilterExpression(sourceFilterExpression);

        // The count is wrapped in an AsyncResult carrying ExecuteStatQueryCallId; the End method
        // recognizes that id and turns the count into a StatResult.
        AsyncResult asyncResult = new AsyncResult(ExecuteStatQueryCallId, callback, state);
        asyncResult.Start(
          (cb, st) =>
          {
            return this.BeginCount(filter, cb, st);
          }, null);

        return asyncResult;
      }

      filter = this.GetSqlFilterExpression(sourceFilterRequest);

      return this.BeginGetStatResult(statFunction, filter, callback, state);
    }

    protected sealed override StatQueryResult EndExecuteStatQuery(IAsyncResult asyncResult)
    {
      // A result tagged with the count id holds the inner BeginCount result as its last async
      // result, and that inner result is what EndCount needs.
      if( asyncResult.UseCallId(ExecuteStatQueryCallId) )
      {
        CountQueryResult countResult = this.EndCount(asyncResult.GetLastAsyncResult<IAsyncResult>());
        StatResult result = new StatResult(countResult.Count);
        return new StatQueryResult(result);
      }

      return this.EndGetStatResult(asyncResult);
    }

    #region Util methods
    
    /// <summary>
    /// When implemented in a derived class, gets both a SQL-based command and feedback 
    /// about whether the provider can process a query using the supplied query string. 
    /// </summary>
    /// <param name="expression">A <see cref="FilterExpressionBase"/>-derived object
    /// representing two values and filtering conditions for the query.</param>
    /// <returns>A SQL-based <see cref="SqlFilterExpressionFormatter"/> wrapped in a
    /// <see cref="SqlFilterExpressionResult"/> instance.</returns>
    protected abstract SqlFilterExpressionFormatter GetSqlQueryBuilder(FilterExpressionBase expression);

    /// <summary>
    /// Method invoked to execute the provider's count query against the underlying
    /// data source using a SQL-based query.
    /// </summary>
    /// <param name="filter">A <see cref="SqlFilterExpressionResult"/> instance representing 
    /// the filter for the query.</param>
    /// <param name="callback">AsyncCallback The callback invoked when the operation has completed.</param>
    /// <param name="state">An object containing state information.</param>
    /// <returns>IAsyncResult An object that implements the <see cref="IAsyncResult"/> interface and that holds
    /// information about the SQL-based count query operation.</returns>
    protected abstract IAsyncResult BeginCount(SqlFilterExpressionResult filter, AsyncCallback callback, object state);

    /// <summary>
    /// Extracts the result of the SQL-based count query operation that was started 
    /// with an invocation to <see cref="BeginCount"/>.
    /// </summary>
    /// <param name="asyncResult">An <see cref="IAsyncResult"/> object that contains the result 
    /// of the SQL-based count query operation.</param>
    /// <returns>CountQueryResult The number of items or groups resulting from the query operation</returns>
    protected abstract CountQueryResult EndCount(IAsyncResult asyncResult);

    /// <summary>
    /// Method invoked to execute the provider's data query against the underlying
    /// data source using a SQL-based query.
    /// </summary>
    /// <param name="take">An <see cref="int"/> that holds the number of items to include in 
    /// the query.</param>
    /// <param name="skip">An <see cref="long"/> value that holds the position to set as the 
    /// origin for the query.</param>
    /// <param name="sortOrder">An <see cref="IEnumerable{T}"/> generic type argument containing sort data for the 
    /// query.</param>
    /// <param name="filter">A <see cref="SqlFilterExpressionResult"/> instance representing the filter 
    /// for the query.</param>
    /// <param name="callback">AsyncCallback The callback invoked when the operation has completed.</param>
    /// <param name="state">An object containing state information.</param>
    /// <returns>IAsyncResult An object that implements the <see cref="IAsyncResult"/> interface and that holds
    /// information about the data query operation.</returns>
    protected abstract IAsyncResult BeginGetData(int take, long skip, IEnumerable<SortDescription> sortOrder,
      SqlFilterExpressionResult filter,
      AsyncCallback callback, object state);

    /// <summary>
    /// Extracts the result of the SQL-based query operation that was started with an invocation 
    /// to <see cref="BeginGetData"/>.
    /// </summary>
    /// <param name="asyncResult">An <see cref="IAsyncResult"/> object that contains the result 
    /// of the query operation.</param>
    /// <returns>DataQueryResult The query operation's result as an array of item.</returns>
    protected abstract DataQueryResult EndGetData(IAsyncResult asyncResult);

    /// <summary>
    /// Method invoked to execute the provider's statistical query against the underlying
    /// data source using a SQL-based query.
    /// </summary>
    /// <param name="statFunction">A <see cref="StatFunction"/>-derived value indicating the
    /// statistic function to execute against the underlying data source.</param>
    /// <param name="filter">A <see cref="SqlFilterExpressionResult"/> instance representing 
    /// the filter for the query.</param>
    /// <param name="callback">AsyncCallback The callback invoked when the operation has completed.</param>
    /// <param name="state">An object containing state information.</param>
    /// <returns>IAsyncResult An object that implements the <see cref="IAsyncResult"/> interface and that holds
    /// information about the SQL-based stat query operation.</returns>
    protected abstract IAsyncResult BeginGetStatResult(StatFunction statFunction, 
      SqlFilterExpressionResult filter, AsyncCallback callback, object state);

    /// <summary>
    /// Extracts the result of the SQL-based stat query operation that was started 
    /// with an invocation to <see cref="BeginGetStatResult"/>.
    /// </summary>
    /// <param name="asyncResult">An <see cref="IAsyncResult"/> object that contains the result 
    /// of the SQL-based stat query operation.</param>
    /// <returns>StatQueryResult The result of the query operation as an array of item.</returns>
    protected abstract StatQueryResult EndGetStatResult(IAsyncResult asyncResult);

    /// <summary>
    /// Gets a enumeration of <see cref="StatFunction"/>-derived types that are
    /// supported by this provider for the specified element type.
    /// </summary>
    /// <param name="dataType">The <see cref="Type"/> of items (data) available
    /// to the provider.</param>
    /// <returns>The enumeration of statistic function <see cref="Type"/>s supported 
    /// by the provider for the specified data type.</returns>
    protected override IEnumerable<Type> GetSupportedStatFunctions(Type dataType)
    {
      // Only CountFunction can be reported, and only when CanCount is true.
      if( this.CanCount == true )
      {
        bool isNullableType = DataUtils.IsNullableType(dataType);
        
        // A non-nullable type needs no null filtering. A nullable type is supported only if the
        // filter offers Equal and NotEqual, which the include and exclude null filters in
        // BeginExecuteStatQuery are built from.
        bool countTypeSupported = ( isNullableType == false );

        if( ( countTypeSupported == false ) && ( this.CanFilter == true ) )
        {
          List<FilterOperator> supportedOperators = this.GetSupportedFilterOperators(dataType).ToList();

          // need the Equal and NotEqual operator to support the IncludeNulls / ExcludeNull cases
          countTypeSupported = ( supportedOperators.Contains(FilterOperator.Equal) == true ) &&
            ( supportedOperators.Contains(FilterOperator.NotEqual) == true );
        }

        if( countTypeSupported == true )
          yield return typeof(CountFunction);
      }
    }
    #endregion

    #region Private Helper Methods

    /// <summary>
    /// Both overloads map null to a null result, which the Begin methods pass on to mean no filter.
    /// </summary>
    private SqlFilterExpressionResult GetSqlFilterExpression(FilterRequest request)
    {
      if( request == null )
        return null;

      return this.GetSqlFilterExpression(request.Expression);
    }

    private SqlFilterExpressionResult GetSqlFilterExpression(FilterExpressionBase expression)
    {
      if( expression == null )
        return null;

      SqlFilterExpressionFormatter formatter = this.GetSqlQueryBuilder(expression);

      return formatter.GetResult();
    }

    #endregion
  }
}
