using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Represents a base class that facilitates the implementation of an asynchronous <see cref="IndexDataSourceProvider"/>.
  /// </summary>
  /// <remarks>
  /// Your implementation of this class must implement the following methods: <see cref="SimpleAsyncIndexDataSourceProvider.BeginCount"/>,
  /// <see cref="SimpleAsyncIndexDataSourceProvider.EndCount"/>, <see cref="SimpleAsyncIndexDataSourceProvider.BeginGetRange"/>,
  /// <see cref="SimpleAsyncIndexDataSourceProvider.EndGetRange"/>, <see cref="SimpleAsyncIndexDataSourceProvider.BeginGetSortedRange"/>
  /// and <see cref="SimpleAsyncIndexDataSourceProvider.EndGetSortedRange"/>. In addition, the following "Begin" and "End" methods work
  /// in pairs to provide an optional feature when they are implemented, and they must either both be implemented or neither
  /// of them:
  /// <list type="bullet">
  ///   <item><term>Group filtering support:</term><description><see cref="SimpleAsyncIndexDataSourceProvider.BeginCountSingleGroup"/> and
  ///     <see cref="SimpleAsyncIndexDataSourceProvider.EndCountSingleGroup"/>, along with
  ///     <see cref="SimpleAsyncIndexDataSourceProvider.BeginGetSingleGroupCount"/> and
  ///     <see cref="SimpleAsyncIndexDataSourceProvider.EndGetSingleGroupCount"/> when group counts are supported, and
  ///     <see cref="SimpleAsyncIndexDataSourceProvider.BeginGetSingleGroupStatResult"/> and
  ///     <see cref="SimpleAsyncIndexDataSourceProvider.EndGetSingleGroupStatResult"/> when stats are supported</description></item>
  ///   <item><term>Group count support:</term><description><see cref="SimpleAsyncIndexDataSourceProvider.BeginGetGroupCount"/> and
  ///     <see cref="SimpleAsyncIndexDataSourceProvider.EndGetGroupCount"/>, which also require find support</description></item>
  ///   <item><term>Stat calculation support:</term><description><see cref="SimpleAsyncIndexDataSourceProvider.BeginGetStatResult"/> and
  ///     <see cref="SimpleAsyncIndexDataSourceProvider.EndGetStatResult"/></description></item>
  ///   <item><term>Find support:</term><description><see cref="SimpleAsyncIndexDataSourceProvider.BeginFind"/> and
  ///     <see cref="SimpleAsyncIndexDataSourceProvider.EndFind"/></description></item>
  /// </list>
  /// When the provider is constructed, it detects which of the optional "Begin" methods the derived class overrides and
  /// reports the corresponding features through <see cref="SimpleAsyncIndexDataSourceProvider.CanFilterGroup"/>,
  /// <see cref="SimpleAsyncIndexDataSourceProvider.CanFind"/>, <see cref="SimpleAsyncIndexDataSourceProvider.CanGroupCount"/>
  /// and <see cref="SimpleAsyncIndexDataSourceProvider.CanCalculateStats"/>.
  /// </remarks>
  public abstract class SimpleAsyncIndexDataSourceProvider : AsyncIndexDataSourceProvider
  {
    #region Fields

    /// <summary>
    /// Each query kind gets its own call id so that an End method can reject an IAsyncResult that
    /// was started by a different Begin method.
    /// </summary>
    static readonly Guid ExecuteDataQueryCallId = DataUtils.CreateCallId();
    static readonly Guid ExecuteCountQueryCallId = DataUtils.CreateCallId();
    static readonly Guid ExecuteCountSingleGroupQueryCallId = DataUtils.CreateCallId();
    static readonly Guid ExecuteFindQueryCallId = DataUtils.CreateCallId();
    static readonly Guid ExecuteGroupCountQueryCallId = DataUtils.CreateCallId();
    static readonly Guid ExecuteSingleGroupCountQueryCallId = DataUtils.CreateCallId();
    static readonly Guid ExecuteStatQueryCallId = DataUtils.CreateCallId();
    static readonly Guid ExecuteSingleGroupStatQueryCallId = DataUtils.CreateCallId();

    /// <summary>
    /// These flags are computed once in the constructor and never change, so the Can* properties
    /// always give the same answer for an instance.
    /// </summary>
    bool m_canFilterGroup;
    bool m_canFind;
    bool m_canGroupCount;
    bool m_canCalculateStats;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes an instance of the <see cref="SimpleAsyncIndexDataSourceProvider"/> class.
    /// </summary>
    protected SimpleAsyncIndexDataSourceProvider()
    {
      // This runs from the base constructor, so feature detection depends only on which methods
      // the runtime type overrides, not on any state the derived constructor sets later.
      this.InitializeFeatures();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets a value that indicates if an asynchronous output group filtering query can start execution now.
    /// True if the results can be filtered on the server side by supplying the group field values to use.
    /// </summary>
    public override bool CanFilterGroup
    {
      get
      {
        return (m_canFilterGroup);
      }
    }

    /// <summary>
    /// Gets a value that indicates if an asynchronous find query can start execution now.
    /// True if the provider implements find queries.
    /// </summary>
    public override bool CanFind
    {
      get
      {
        return (m_canFind);
      }
    }

    /// <summary>
    /// Gets a value that indicates if an asynchronous group count query can start execution now.
    /// True if the results can be grouped on the server side and supplying a number of items to use for each group.
    /// </summary>
    public override bool CanGroupCount
    {
      get
      {
        return (m_canGroupCount);
      }
    }

    /// <summary>
    /// Gets a value that indicates if an asynchronous stat query can start execution now.
    /// True if the provider implements stat queries.
    /// </summary>
    public override bool CanCalculateStats
    {
      get
      {
        return (m_canCalculateStats);
      }
    }

    #endregion

    #region Required Asynchronous Query Methods

    /// <summary>
    /// When overridden in a derived class, starts counting the items of the item collection.
    /// </summary>
    /// <param name="callback">The delegate to be called when the count completes.</param>
    /// <param name="state">The object to pass to the callback.</param>
    /// <returns>An <see cref="IAsyncResult"/> that stores state information and any user defined data for this asynchronous operation.</returns>
    protected abstract IAsyncResult BeginCount( AsyncCallback callback, object state );

    /// <summary>
    /// When overridden in a derived class, completes the count started with <see cref="SimpleAsyncIndexDataSourceProvider.BeginCount"/>.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing the asynchronous operation.</param>
    /// <returns>The number of items in the item collection.</returns>
    protected abstract long EndCount( IAsyncResult asyncResult );

    /// <summary>
    /// When overridden in a derived class, starts retrieving a range of items in their natural order.
    /// </summary>
    /// <param name="index">The index of the first item to return.</param>
    /// <param name="count">The number of items to return. This might be more items than are available.</param>
    /// <param name="callback">The delegate to be called when the retrieval completes.</param>
    /// <param name="state">The object to pass to the callback.</param>
    /// <returns>An <see cref="IAsyncResult"/> that stores state information and any user defined data for this asynchronous operation.</returns>
    protected abstract IAsyncResult BeginGetRange( long index, int count, AsyncCallback callback, object state );

    /// <summary>
    /// When overridden in a derived class, completes the retrieval started with <see cref="SimpleAsyncIndexDataSourceProvider.BeginGetRange"/>.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing the asynchronous operation.</param>
    /// <returns>The items of the requested range.</returns>
    protected abstract IEnumerable EndGetRange( IAsyncResult asyncResult );

    /// <summary>
    /// When overridden in a derived class, starts retrieving a range of items ordered by the specified sort order.
    /// </summary>
    /// <param name="sortOrder">The sort descriptions to order the items by.</param>
    /// <param name="index">The index of the first item to return.</param>
    /// <param name="count">The number of items to return. This might be more items than are available.</param>
    /// <param name="callback">The delegate to be called when the retrieval completes.</param>
    /// <param name="state">The object to pass to the callback.</param>
    /// <returns>An <see cref="IAsyncResult"/> that stores state information and any user defined data for this asynchronous operation.</returns>
    protected abstract IAsyncResult BeginGetSortedRange( IEnumerable<SortDescription> sortOrder, long index, int count, AsyncCallback callback, object state );

    /// <summary>
    /// When overridden in a derived class, completes the retrieval started with <see cref="SimpleAsyncIndexDataSourceProvider.BeginGetSortedRange"/>.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing the asynchronous operation.</param>
    /// <returns>The items of the requested range.</returns>
    protected abstract IEnumerable EndGetSortedRange( IAsyncResult asyncResult );

    #endregion

    #region Asynchronous Query Methods

    /// <summary>
    /// When overridden in a derived class, provides the "Begin" method of an unimplemented optional method.
    /// </summary>
    /// <param name="fieldValues">The field values that identify the group to count.</param>
    /// <param name="callback">The delegate to be called when the iteration over the item collection completes.</param>
    /// <param name="state">The object to pass to the callback.</param>
    /// <returns>An <see cref="IAsyncResult"/> that stores state information and any user defined data for this asynchronous operation.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual IAsyncResult BeginCountSingleGroup( IEnumerable<FieldValue> fieldValues, AsyncCallback callback, object state )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// When overridden in a derived class, provides the "End" method of an unimplemented optional method.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing your optional asynchronous operation, including any result data it may have returned.</param>
    /// <returns>The <see cref="T:System.Int64"/> that represents the number of items in the item collection.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual long EndCountSingleGroup( IAsyncResult asyncResult )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// When overridden in a derived class, provides the "Begin" method of an unimplemented optional method.
    /// </summary>
    /// <param name="sortOrder">The sort descriptions that define the groups.</param>
    /// <param name="index">The index of the first item to return.</param>
    /// <param name="count">The number of items to return. This might be more items than are available.</param>
    /// <param name="callback">The delegate to be called when the iteration over the item collection completes.</param>
    /// <param name="state">The object to pass to the callback.</param>
    /// <returns>An <see cref="T:System.IAsyncResult"/> that stores state information and any user defined data for this asynchronous operation.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual IAsyncResult BeginGetGroupCount( IEnumerable<SortDescription> sortOrder, long index, int count, AsyncCallback callback, object state )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// When overridden in a derived class, provides the "End" method of an unimplemented optional method.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing your optional asynchronous operation, including any result data it may have returned.</param>
    /// <returns>The <see cref="T:IEnumerable"/> of <see cref="T:itemCount"/>  objects that represents the range of items.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual IEnumerable<long> EndGetGroupCount( IAsyncResult asyncResult )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// When overridden in a derived class, provides the "Begin" method of an unimplemented optional method.
    /// </summary>
    /// <param name="sortOrder">The sort descriptions that define the groups.</param>
    /// <param name="fieldValues">The field values that identify the group to filter on.</param>
    /// <param name="index">The index of the first item to return.</param>
    /// <param name="count">The number of items to return. This might be more groups than are available.</param>
    /// <param name="callback">The delegate to be called when the iteration over the item collection completes.</param>
    /// <param name="state">The object to pass to the callback.</param>
    /// <returns>An <see cref="T:System.IAsyncResult"/> that stores state information and any user defined data for this asynchronous operation.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual IAsyncResult BeginGetSingleGroupCount( IEnumerable<SortDescription> sortOrder, IEnumerable<FieldValue> fieldValues, long index, int count, AsyncCallback callback, object state )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// When overridden in a derived class, provides the "End" method of an unimplemented optional method.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing your optional asynchronous operation, including any result data it may have returned.</param>
    /// <returns>The <see cref="T:IEnumerable"/> of <see cref="T:itemCount"/> objects that represents the range of items.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual IEnumerable<long> EndGetSingleGroupCount( IAsyncResult asyncResult )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// When overridden in a derived class, provides the "Begin" method of an unimplemented optional method.
    /// </summary>
    /// <param name="statFunction">The stat function to calculate.</param>
    /// <param name="callback">The delegate to be called when the iteration over the item collection completes.</param>
    /// <param name="state">The object to pass to the callback.</param>
    /// <returns>An <see cref="T:System.IAsyncResult"/> that stores state information and any user defined data for this asynchronous operation.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual IAsyncResult BeginGetStatResult( StatFunction statFunction, AsyncCallback callback, object state )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// When overridden in a derived class, provides the "End" method of an unimplemented optional method.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing your optional asynchronous operation, including any result data it may have returned.</param>
    /// <returns>The <see cref="T:System.Object"/> that represents the stat result.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual StatResult EndGetStatResult( IAsyncResult asyncResult )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// When overridden in a derived class, provides the "Begin" method of an unimplemented optional method.
    /// </summary>
    /// <param name="statFunction">The stat function to calculate.</param>
    /// <param name="fieldValues">The field values that identify the group to calculate the stat on.</param>
    /// <param name="callback">The delegate to be called when the iteration over the item collection completes.</param>
    /// <param name="state">The object to pass to the callback.</param>
    /// <returns>An <see cref="T:System.IAsyncResult"/> that stores state information and any user defined data for this asynchronous operation.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual IAsyncResult BeginGetSingleGroupStatResult( StatFunction statFunction, IEnumerable<FieldValue> fieldValues, AsyncCallback callback, object state )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// When overridden in a derived class, provides the "End" method of an unimplemented optional method.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing your optional asynchronous operation, including any result data it may have returned.</param>
    /// <returns>The <see cref="T:System.Object"/> that represents the stat result.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual StatResult EndGetSingleGroupStatResult( IAsyncResult asyncResult )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// When overridden in a derived class, provides the "Begin" method of an unimplemented optional method.
    /// </summary>
    /// <param name="sortOrder">The sort descriptions the items are ordered by.</param>
    /// <param name="fieldValues">The values to search for.</param>
    /// <param name="position">The position of the item to find among the matching items.</param>
    /// <param name="callback">The delegate to be called when the iteration over the item collection completes.</param>
    /// <param name="state">The object to pass to the callback.</param>
    /// <returns>An <see cref="T:System.IAsyncResult"/> that stores state information and any user defined data for this asynchronous operation.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual IAsyncResult BeginFind( IEnumerable<SortDescription> sortOrder, IEnumerable<FindValue> fieldValues, FindPosition position, AsyncCallback callback, object state )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// When overridden in a derived class, provides the "End" method of an unimplemented optional method.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing your optional asynchronous operation, including any result data it may have returned.</param>
    /// <returns>The <see cref="T:System.Int32"/>  that represents the index of the item.</returns>
    /// <exception cref="T:System.NotSupportedException">This method was not implemented by the derived class. This exception means that the 'IsMethodImplemented' method returned false for the current method.</exception>
    protected virtual FindResult EndFind( IAsyncResult asyncResult )
    {
      throw new NotSupportedException();
    }

    #endregion

    #region Sealed IndexDataSourceProvider Implementation

    /// <summary>
    /// Starts the execution of an asynchronous count query on a currently loaded count query.
    /// You must call the <see cref="M:Xceed.Silverlight.Data.IndexDataSourceProvider.EndExecute"/> method when the
    /// asynchronous operation is complete.
    /// </summary>
    /// <param name="queryParameters">An object describing the properties of the query to execute.</param>
    /// <param name="callback">The delegate to be called when the iteration over the item collection completes.</param>
    /// <param name="state">The object to pass to the provided <paramref name="callback"/> delegate.</param>
    /// <returns>An <see cref="T:System.IAsyncResult"/> that represents the asynchronous query operation.</returns>
    protected sealed override IAsyncResult BeginExecuteCountQuery( CountQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      AsyncResult asyncResult;
      // A filter group sends the count to the single-group overload. That overload is only reached
      // when CanFilterGroup was true, since otherwise the base Begin method throws
      // NotSupportedException.
      if( queryParameters.FilterGroup != null )
      {
        // This is materialized with ToList so the deferred Zip is evaluated now, not when the
        // derived Begin method enumerates it later. Sort descriptions and group values pair up by
        // position, and any extra entries on the longer side are dropped.
        var fieldValues = this.GetFieldValues( queryParameters.Sort.SortDescriptions, queryParameters.FilterGroup.Values ).ToList();

        asyncResult = new AsyncResult( ExecuteCountSingleGroupQueryCallId, callback, state );
        asyncResult.Start( ( cb, st ) => this.BeginCountSingleGroup( fieldValues, cb, st ), null );
      }
      else
      {
        asyncResult = new AsyncResult( ExecuteCountQueryCallId, callback, state );
        asyncResult.Start( ( cb, st ) => this.BeginCount( cb, st ), null );
      }

      return ( asyncResult );
    }

    /// <summary>
    /// Completes an asynchronous count query that was started with the <see cref="M:Xceed.Silverlight.Data.IndexDataSourceProvider.BeginExecuteCountQuery(Xceed.Silverlight.Data.CountQueryParameters,System.AsyncCallback,System.Object)"/> method.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing your query operation, including any result data it may have returned.</param>
    /// <returns>The <see cref="T:System.Int64"/> that is the number of items in the item collection.</returns>
    protected sealed override CountQueryResult EndExecuteCountQuery( IAsyncResult asyncResult )
    {
      // This is read before branching because both End overloads need the inner IAsyncResult that
      // the derived Begin method returned.
      var lastAsyncResult = asyncResult.GetLastAsyncResult<IAsyncResult>();
      long count;

      // UseCallId picks the branch from the id recorded at Begin time. Only the plain-count branch
      // validates, so an id that matches neither ends up failing in ValidateCallEnd.
      if( asyncResult.UseCallId( ExecuteCountSingleGroupQueryCallId ) )
      {
        count = this.EndCountSingleGroup( lastAsyncResult );
      }
      else
      {
        asyncResult.ValidateCallEnd( ExecuteCountQueryCallId );

        count = this.EndCount( lastAsyncResult );
      }

      return ( new CountQueryResult( count ) );
    }

    /// <summary>
    /// Starts the execution of an asynchronous data query on a currently loaded data query.
    /// You must call the <see cref="M:Xceed.Silverlight.Data.IndexDataSourceProvider.EndExecute"/> method
    /// when the asynchronous operation is complete.
    /// </summary>
    /// <param name="queryParameters">An object describing the properties of the query to execute.</param>
    /// <param name="callback">The delegate to be called when the iteration over the item collection completes.</param>
    /// <param name="state">The object to pass to the provided <paramref name="callback"/> delegate.</param>
    /// <returns>An <see cref="T:System.IAsyncResult"/> that represents the asynchronous query operation.</returns>
    protected sealed override IAsyncResult BeginExecuteDataQuery( DataQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      // A null Sort selects the unsorted path. A null Skip starts at 0, and a null Take asks for
      // int.MaxValue items, which the derived class must treat as "all remaining".
      var sortOrder = (queryParameters.Sort != null) ? queryParameters.Sort.SortDescriptions : null;
      var index = (queryParameters.Skip != null) ? queryParameters.Skip.Count : 0;
      var count = (queryParameters.Take != null) ? queryParameters.Take.Count : int.MaxValue;

      Func<AsyncCallback, object, IAsyncResult> beginAction;
      // The chosen path is saved in CallContext because End cannot recover it from the call id;
      // both paths share ExecuteDataQueryCallId.
      bool useGetRange = ( sortOrder == null );

      if( useGetRange )
      {
        beginAction = ( cb, st ) => this.BeginGetRange( index, count, cb, st );
      }
      else
      {
        beginAction = ( cb, st ) => this.BeginGetSortedRange( sortOrder, index, count, cb, st );
      }

      var asyncResult = new ContextAsyncResult( ExecuteDataQueryCallId, callback, state );
      asyncResult.CallContext = useGetRange;
      asyncResult.Start( beginAction, null );

      return ( asyncResult );
    }

    /// <summary>
    /// Completes an asynchronous data query that was started with <see cref="M:Xceed.Silverlight.Data.IndexDataSourceProvider.BeginExecuteDataQuery(Xceed.Silverlight.Data.DataQueryParameters,System.AsyncCallback,System.Object)"/>.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing your query operation, including any result data it may have returned.</param>
    /// <returns>The <see cref="T:IEnumerable"/> of <see cref="T:item"/> objects that represents the range of items.</returns>
    protected sealed override DataQueryResult EndExecuteDataQuery( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( ExecuteDataQueryCallId );

      var resultContext = (ContextAsyncResult)asyncResult;
      var lastAsyncResult = resultContext.LastIAsyncResult;
      // This cast relies on Begin always storing a bool here; a ContextAsyncResult from elsewhere
      // would throw.
      bool useGetRange = (bool)resultContext.CallContext;
      IEnumerable itemCollection;

      if( useGetRange )
      {
        // This is the case when no sort order is specified: the underlying provider is raw data,
        // and so it returns results ordered exactly as they are present in the data.
        itemCollection = this.EndGetRange( lastAsyncResult );
      }
      else
      {
        // The underlying provider has to handle ordering that dynamically depends on the user
        // specifying the values of the sort order.
        itemCollection = this.EndGetSortedRange( lastAsyncResult );
      }

      // Only the items are returned; the other two result fields are always null for this
      // provider.
      return ( new DataQueryResult( itemCollection, null, null ) );
    }

    /// <summary>
    /// Starts the execution of an asynchronous group count query on a currently loaded group count query.
    /// You must call the <see cref="M:Xceed.Silverlight.Data.IndexDataSourceProvider.EndExecute"/> method when the asynchronous operation is complete.
    /// </summary>
    /// <param name="queryParameters">An object describing the properties of the query to execute.</param>
    /// <param name="callback">The delegate to be called when the iteration over the item collection completes.</param>
    /// <param name="state">The object to pass to the provided <paramref name="callback"/> delegate.</param>
    /// <returns>An <see cref="T:System.IAsyncResult"/> that represents the asynchronous query operation.</returns>
    protected sealed override IAsyncResult BeginExecuteGroupCountQuery( GroupCountQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      // Unlike the data query, Sort and Take are dereferenced without null checks, so a group
      // count query must always carry both.
      var sortOrder = queryParameters.Sort.SortDescriptions;
      var index = ( queryParameters.Skip != null ) ? queryParameters.Skip.Count : 0;
      var length = queryParameters.Take.Count;

      AsyncResult asyncResult;
      if( queryParameters.FilterGroup != null )
      {
        // Field values are built with the same sort order that is also passed to the derived
        // method, so pairing stays consistent between the two.
        var fieldValues = this.GetFieldValues( queryParameters.Sort.SortDescriptions, queryParameters.FilterGroup.Values ).ToList();

        asyncResult = new AsyncResult( ExecuteSingleGroupCountQueryCallId, callback, state );
        asyncResult.Start( ( cb, st ) => this.BeginGetSingleGroupCount( sortOrder, fieldValues, index, length, cb, st ), null );
      }
      else
      {
        asyncResult = new AsyncResult( ExecuteGroupCountQueryCallId, callback, state );
        asyncResult.Start( ( cb, st ) => this.BeginGetGroupCount( sortOrder, index, length, cb, st ), null );
      }

      return asyncResult;
    }

    /// <summary>
    /// Completes an asynchronous group count query that was started with <see cref="M:Xceed.Silverlight.Data.IndexDataSourceProvider.BeginExecuteGroupCountQuery(Xceed.Silverlight.Data.GroupCountQueryParameters,System.AsyncCallback,System.Object)"/>.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing your query operation, including any result data it may have returned.</param>
    /// <returns>The <see cref="T:IEnumerable"/> of <see cref="T:itemCount"/> objects that represents the range of items.</returns>
    protected sealed override GroupCountQueryResult EndExecuteGroupCountQuery( IAsyncResult asyncResult )
    {
      var lastAsyncResult = asyncResult.GetLastAsyncResult<IAsyncResult>();
      IEnumerable<long> itemCountCollection;

      // The structure matches EndExecuteCountQuery: single-group ids are matched first, and any
      // other id must be the plain group-count id.
      if( asyncResult.UseCallId( ExecuteSingleGroupCountQueryCallId ) )
      {
        itemCountCollection = this.EndGetSingleGroupCount( lastAsyncResult );
      }
      else
      {
        asyncResult.ValidateCallEnd( ExecuteGroupCountQueryCallId );

        itemCountCollection = this.EndGetGroupCount( lastAsyncResult );
      }
      return new GroupCountQueryResult( itemCountCollection );
    }

    /// <summary>
    /// Starts the execution of an asynchronous stat query on a currently loaded stat query.
    /// You must call the <see cref="M:Xceed.Silverlight.Data.IndexDataSourceProvider.EndExecuteStatQuery(System.IAsyncResult)"/> method
    /// when the asynchronous operation is complete.
    /// </summary>
    /// <param name="queryParameters">An object describing the properties of the query to execute.</param>
    /// <param name="callback">The delegate to be called when the iteration over the item collection completes.</param>
    /// <param name="state">The object to pass to the provided <paramref name="callback"/> delegate.</param>
    /// <returns>An <see cref="T:System.IAsyncResult"/> that represents the asynchronous query operation.</returns>
    protected sealed override IAsyncResult BeginExecuteStatQuery( StatQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      // Sort is only read when a filter group is present, so an unfiltered stat query may come
      // without one.
      var statFunction = queryParameters.Function.StatFunction;

      AsyncResult asyncResult;
      if( queryParameters.FilterGroup != null )
      {
        var fieldValues = this.GetFieldValues( queryParameters.Sort.SortDescriptions, queryParameters.FilterGroup.Values ).ToList();

        asyncResult = new AsyncResult( ExecuteSingleGroupStatQueryCallId, callback, state );
        asyncResult.Start( ( cb, st ) => this.BeginGetSingleGroupStatResult( statFunction, fieldValues, cb, st ), null );
      }
      else
      {
        asyncResult = new AsyncResult( ExecuteStatQueryCallId, callback, state );
        asyncResult.Start( ( cb, st ) => this.BeginGetStatResult( statFunction, cb, st ), null );
      }

      return ( asyncResult );
    }

    /// <summary>
    /// Completes an asynchronous stat query that was started with the <see cref="M:Xceed.Silverlight.Data.IndexDataSourceProvider.BeginExecuteStatQuery(Xceed.Silverlight.Data.StatQueryParameters,System.AsyncCallback,System.Object)"/> method.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing your query operation, including any result data it may have returned.</param>
    /// <returns>The <see cref="T:System.Object"/> that is the calculated stat value and its type depends on <see cref="T:StatFunction"/>.</returns>
    protected sealed override StatQueryResult EndExecuteStatQuery( IAsyncResult asyncResult )
    {
      var lastAsyncResult = asyncResult.GetLastAsyncResult<IAsyncResult>();
      StatResult output;

      // Failures raised by EndGetStatResult propagate to the caller here. The synchronous
      // provider, by contrast, wraps stat errors into a StatResult.
      if( asyncResult.UseCallId( ExecuteSingleGroupStatQueryCallId ) )
      {
        output = this.EndGetSingleGroupStatResult( lastAsyncResult );
      }
      else
      {
        asyncResult.ValidateCallEnd( ExecuteStatQueryCallId );

        output = this.EndGetStatResult( lastAsyncResult );
      }
      return ( new StatQueryResult( output ) );
    }

    /// <summary>
    /// Starts the execution of an asynchronous find query on currently loaded find query.
    /// You must call the <see cref="M:Xceed.Silverlight.Data.IndexDataSourceProvider.EndExecuteFindQuery(System.IAsyncResult)"/> method
    /// when the asynchronous operation is complete.
    /// </summary>
    /// <param name="queryParameters">An object describing the properties of the query to execute.</param>
    /// <param name="callback">The delegate to be called when the iteration over the item collection completes.</param>
    /// <param name="state">The object to pass to the provided <paramref name="callback"/> delegate.</param>
    /// <returns>An <see cref="T:System.IAsyncResult"/> that represents the asynchronous query operation.</returns>
    protected sealed override IAsyncResult BeginExecuteFindQuery( FindQueryParameters queryParameters, AsyncCallback callback, object state )
    {
      // Find has no single-group variant, so it always validates against one call id before
      // touching the result.
      var sortOrder = queryParameters.Sort.SortDescriptions;
      var fieldValues = queryParameters.Find.Values;
      var position = queryParameters.Find.Position;

      var asyncResult = new AsyncResult( ExecuteFindQueryCallId, callback, state );
      asyncResult.Start( ( cb, st ) => this.BeginFind( sortOrder, fieldValues, position, cb, st ), null );

      return asyncResult;
    }

    /// <summary>
    /// Completes an asynchronous find query that was started with the <see cref="M:Xceed.Silverlight.Data.IndexDataSourceProvider.BeginExecuteFindQuery(Xceed.Silverlight.Data.FindQueryParameters,System.AsyncCallback,System.Object)"/> method.
    /// </summary>
    /// <param name="asyncResult">The <see cref="T:System.IAsyncResult"/> representing your query operation, including any result data it may have returned.</param>
    /// <returns>The <see cref="T:System.Int32"/>  that represents the index of the item.</returns>
    protected sealed override FindQueryResult EndExecuteFindQuery( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( ExecuteFindQueryCallId );

      var lastAsyncResult = asyncResult.GetLastAsyncResult<IAsyncResult>();

      var itemFindResult = this.EndFind( lastAsyncResult );

      return new FindQueryResult( itemFindResult );
    }

    #endregion

    #region Private Methods

    private IEnumerable<FieldValue> GetFieldValues( IEnumerable<SortDescription> sortOrder, IEnumerable<FilterGroupValue> values )
    {
      // Example: sort by (Country, City) with values ("CA") yields a single FieldValue
      // Country="CA". The City entry is dropped because Zip stops at the shorter sequence.
      return sortOrder.Zip( values, ( sort, value ) => new FieldValue( sort.PropertyName, value.Value ) );
    }

    private void InitializeFeatures()
    {
      var type = this.GetType();

      // Each lambda only names the method so that its definition can be looked up. None of them is
      // invoked, so the NotSupportedException bodies never run here.
      bool isSingleGroupCountMethodImplemented = DataUtils.IsMethodImplemented( DataUtils.GetMethodDefinition<IEnumerable<FieldValue>, AsyncCallback, object, IAsyncResult>( ( fieldValues, callback, state ) => this.BeginCountSingleGroup( fieldValues, callback, state ) ), type );
      bool isGetGroupCountMethodImplemented = DataUtils.IsMethodImplemented( DataUtils.GetMethodDefinition<IEnumerable<SortDescription>, long, int, AsyncCallback, object, IAsyncResult>( ( sortOrder, index, count, callback, state ) => this.BeginGetGroupCount( sortOrder, index, count, callback, state ) ), type );
      bool isGetSingleGroupCountMethodImplemented = DataUtils.IsMethodImplemented( DataUtils.GetMethodDefinition<IEnumerable<SortDescription>, IEnumerable<FieldValue>, long, int, AsyncCallback, object, IAsyncResult>( ( sortOrder, fieldValues, index, count, callback, state ) => this.BeginGetSingleGroupCount( sortOrder, fieldValues, index, count, callback, state ) ), type );
      bool isGetStatResultOverload1MethodImplemented = DataUtils.IsMethodImplemented( DataUtils.GetMethodDefinition<StatFunction, AsyncCallback, object, IAsyncResult>( ( statFunction, callback, state ) => this.BeginGetStatResult( statFunction, callback, state ) ), type );
      bool isGetStatResultOverload2MethodImplemented = DataUtils.IsMethodImplemented( DataUtils.GetMethodDefinition<StatFunction, IEnumerable<FieldValue>, AsyncCallback, object, IAsyncResult>( ( statFunction, fieldValues, callback, state ) => this.BeginGetSingleGroupStatResult( statFunction, fieldValues, callback, state ) ), type );
      bool isFindStatResultMethodImplemented = DataUtils.IsMethodImplemented( DataUtils.GetMethodDefinition<IEnumerable<SortDescription>, IEnumerable<FindValue>, FindPosition, AsyncCallback, object, IAsyncResult>( ( sortOrder, findValues, position, callback, state ) => this.BeginFind( sortOrder, findValues, position, callback, state ) ), type );

      m_canFind = isFindStatResultMethodImplemented;
      // Group counts are reported only when find is also available, as the class remarks require,
      // even if BeginGetGroupCount is overridden.
      m_canGroupCount = ( m_canFind ) ? isGetGroupCountMethodImplemented : false;
      // Only the unfiltered stat overload decides stat support. The single-group overload only
      // affects group filtering below.
      m_canCalculateStats = isGetStatResultOverload1MethodImplemented;
      // Group filtering needs single-group count. It also needs the single-group variant of every
      // other feature that is turned on. Example: stats are on but BeginGetSingleGroupStatResult
      // is not overridden, so group filtering stays off.
      m_canFilterGroup = ( isSingleGroupCountMethodImplemented && ( !m_canGroupCount || isGetSingleGroupCountMethodImplemented ) && ( !m_canCalculateStats || isGetStatResultOverload2MethodImplemented ) );
    }

    #endregion
  }
}
