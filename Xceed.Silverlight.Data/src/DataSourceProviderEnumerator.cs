/*
 * Adapts a DataSourceProvider to the AsyncEnumerator protocol. Count, group count, move-and-fetch
 * and statistic calls are turned into provider query parameters built from the context's sort
 * order, filter, skip, take, jump or filter-group requests, run through the provider's Begin/End
 * pairs, and mapped back into enumerator results. Requests the provider cannot express, or that
 * arrive after disposal, complete synchronously with a null or not-supported result instead of
 * querying. Multi-step work, such as a data query followed by a count or a series of stat queries,
 * is chained through AsyncResult.Start with begin and end delegates that return
 * DependentCallResult values. Add, Remove and Replace notifications from the source are
 * re-filtered against the current filter context, and the shared m_disposed flag is checked before
 * queries start, inside chained steps and in wrapped callbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// T is limited to RawDataItem: provider data is cast to T, and filter predicates hand item.Data
  /// to the context's Filter delegate.
  /// </summary>
  internal class DataSourceProviderEnumerator<T> : AsyncEnumerator<T> where T : RawDataItem
  {
    /// <summary>
    /// Each Begin method stamps its AsyncResult with one of these ids, and the matching End method
    /// checks it. The Nil ids mark calls that were completed synchronously without any provider
    /// query.
    /// </summary>
    private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
    private static readonly Guid JumpMoveAndFetchOneWayCallId = DataUtils.CreateCallId();
    private static readonly Guid NilCountCallId = DataUtils.CreateCallId();
    private static readonly Guid NilGroupCountCallId = DataUtils.CreateCallId();
    private static readonly Guid GetStatValueCallId = DataUtils.CreateCallId();

    /// <summary>
    /// Copied once in the constructor from the provider's IsAsynchronous, so later changes to that
    /// property are not reflected here.
    /// </summary>
    private readonly bool m_isFullySynchronized;
    private readonly DataSourceProvider m_dataSourceProvider;
    /// <summary>
    /// Set by Dispose. Read before queries start, inside chained end delegates and in wrapped
    /// callbacks; only TransformDataSourceChangedEventArgs reads it under SyncRoot.
    /// </summary>
    private bool m_disposed;

    internal DataSourceProviderEnumerator( DataSourceProvider dataSourceProvider )
    {
      if( dataSourceProvider == null )
        throw new ArgumentNullException( "dataSourceProvider" );

      m_dataSourceProvider = dataSourceProvider;
      m_isFullySynchronized = !dataSourceProvider.IsAsynchronous;
    }

    public override bool IsFullySynchronized
    {
      get
      {
        return m_isFullySynchronized;
      }
    }

    public override IAsyncResult BeginCount(
      CountParameters parameters,
      AsyncCallback callback,
      object state )
    {
      CountQueryParameters queryParameters;

      // After disposal, or when the provider cannot count or the request cannot be built, the call
      // completes at once with a null result under NilCountCallId; EndCount recognises that id and
      // hands the null back.
      if( ( m_disposed ) || ( !this.CreateCountRequest( parameters, out queryParameters ) ) )
      {
        var asyncResult = new AsyncResult( NilCountCallId, callback, state );
        asyncResult.StartSync( null );
        return asyncResult;
      }

      // The wrapper drops the caller's callback if this enumerator is disposed before the provider
      // completes.
      var middleTierCallback = this.GetMiddleTierCallback( callback );

      // No deferral after verification.
      return m_dataSourceProvider.BeginExecuteCountQueryInternal(
        queryParameters,
        middleTierCallback,
        state );
    }

    public override CountResult EndCount( IAsyncResult asyncResult )
    {
      // A result carrying NilCountCallId never reached the provider, so its stored value (null
      // from StartSync) is returned directly.
      if( asyncResult.UseCallId( NilCountCallId ) )
        return asyncResult.GetCallResult<CountResult>();

      var queryResult = m_dataSourceProvider.EndExecuteCountQueryInternal( asyncResult );
      // A null provider result is passed on as a null CountResult rather than a zero count.
      if( queryResult == null )
        return null;

      return new CountResult( queryResult.Count );
    }

    public override IAsyncResult BeginGroupCount( CountParameters parameters,
      AsyncCallback callback, object state )
    {
      GroupCountQueryParameters queryParameters;

      // Same nil path as BeginCount, keyed by NilGroupCountCallId so EndGroupCount can tell it
      // apart from a provider call.
      if( ( m_disposed ) || ( !this.CreateGroupCountRequest( parameters, out queryParameters ) ) )
      {
        var asyncResult = new AsyncResult( NilGroupCountCallId, callback, state );
        asyncResult.StartSync( null );
        return asyncResult;
      }

      var middleTierCallback = this.GetMiddleTierCallback( callback );

      // No deferral after verification.
      return m_dataSourceProvider.BeginExecuteGroupCountQueryInternal(
        queryParameters,
        middleTierCallback,
        state );
    }

    public override GroupCountResult EndGroupCount( IAsyncResult asyncResult )
    {
      if( asyncResult.UseCallId( NilGroupCountCallId ) )
        return asyncResult.GetCallResult<GroupCountResult>();

      var queryResult = m_dataSourceProvider.EndExecuteGroupCountQueryInternal( asyncResult );
      if( queryResult == null )
        return null;

      // Each provider group count becomes an EstimateInt64, keeping the provider's order of
      // groups.
      var estimateGroupCounts = queryResult.GroupCounts.Select( ( count ) =>
        new EstimateInt64( count ) ).ToList();
      return new GroupCountResult( estimateGroupCounts );
    }

    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch(
      JumpMoveAndFetchParameters parameters,
      AsyncCallback callback,
      object state )
    {
      // Fails fast when move and fetch point in opposite directions, before any async work is
      // created.
      this.CheckMoveAndFetchParameters( parameters.ExpectedMoveCount, parameters.ExpectedFetchCount );

      var middleTierCallback = this.GetMiddleTierCallback( callback );
      // This outer result is what the caller ends; both handlers below either complete it
      // synchronously or start a chained one-way query on it.
      var asyncResult = new JumpMoveAndFetchAsyncResult( JumpMoveAndFetchCallId, middleTierCallback, state, parameters );

      // HandleOneWayAction returns true in every case, so one of the two handlers always takes the
      // call.
      if( this.HandleOutOfBoundMove( asyncResult, parameters ) || this.HandleOneWayAction( asyncResult, parameters ) )
        return asyncResult;

      throw new DataInternalException();
    }

    public override JumpMoveAndFetchResult<T> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( JumpMoveAndFetchCallId );
      return asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
    }

    public override IAsyncResult BeginGetStatValues( StatParameters parameters, AsyncCallback callback, object state )
    {
      // Stat results are delivered through the same disposal-aware callback wrapper as the other
      // calls.
      var asyncResult = new AsyncResult( GetStatValueCallId, this.GetMiddleTierCallback( callback ), state );

      this.HandleStatFunction( asyncResult, parameters );

      return asyncResult;
    }

    public override StatResults EndGetStatValues( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( GetStatValueCallId );
      return asyncResult.GetCallResult<StatResults>();
    }

    protected void CheckMoveAndFetchParameters( long expectedMoveCount, int expectedFetchCount )
    {
      base.CheckMoveAndFetchParameters( expectedMoveCount, expectedFetchCount );

      // Signs differ by more than one only when one count is positive and the other negative. For
      // example, move 5 with fetch -3 gives |1 - (-1)| = 2 and throws, while move 0 with fetch -3
      // gives 1 and passes.
      if( Math.Abs( Math.Sign( expectedMoveCount ) - Math.Sign( expectedFetchCount ) ) > 1 )
        throw new DataInternalException();
    }

    protected override IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgs(
      DataSourceContext context, DataSourceChangedEventArgs e )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( e == null )
        throw new ArgumentNullException( "e" );

      // Translation runs under SyncRoot; once disposed, notifications are swallowed as an empty
      // sequence.
      lock( this.SyncRoot )
      {
        if( m_disposed )
          return Enumerable.Empty<DataSourceChangedEventArgs>();

        switch( e.Action )
        {
          case DataSourceChangedAction.Add:
            return this.TransformDataSourceChangedEventArgsItemsAdded( context.FilterContext, e );

          case DataSourceChangedAction.Remove:
            return this.TransformDataSourceChangedEventArgsItemsRemoved( context.FilterContext, e );

          case DataSourceChangedAction.ItemChanged:
            return this.TransformDataSourceChangedEventArgsItemsChanged( e );

          case DataSourceChangedAction.Replace:
            return this.TransformDataSourceChangedEventArgsItemsReplaced( context.FilterContext, e );

          case DataSourceChangedAction.Reset:
            // Reset carries no items to filter, so it is forwarded unchanged.
            return new DataSourceChangedEventArgs[] { e };

          default:
            // Any other action value is rejected rather than silently dropped.
            throw new NotSupportedException();
        }
      }
    }

    /// <summary>
    /// Moving backward or not at all from before-first, or forward or not at all from after-last,
    /// cannot reach an item. Such calls complete synchronously with result false, move 0, no data,
    /// and the position unchanged at offset 0 from its edge; for example BeforeFirst with move -3
    /// returns false without querying.
    /// </summary>
    private bool HandleOutOfBoundMove( JumpMoveAndFetchAsyncResult asyncResult,
      JumpMoveAndFetchParameters parameters )
    {
      var startPosition = parameters.SourcePosition;

      if( ( ( parameters.ExpectedMoveCount <= 0 ) && ( startPosition.IsBeforeFirst ) )
        || ( ( parameters.ExpectedMoveCount >= 0 ) && ( startPosition.IsAfterLast ) ) )
      {
        var endPositionReferencePoint = startPosition.IsBeforeFirst ? ReferencePoint.BeforeFirst : ReferencePoint.AfterLast;
        var result = new JumpMoveAndFetchResult<T>(
          asyncResult: asyncResult,
          actualMoveCount: 0,
          data: null,
          result: false,
          endPositionObject: startPosition,
          endPositionOffset: new RelativeOffset( 0, endPositionReferencePoint ),
          totalCount: null );

        asyncResult.StartSync( result );
        return true;
      }

      return false;
    }

    /// <summary>
    /// CreateDataRequest refuses a fetch count of 0, so a pure move is sent as a one-item fetch in
    /// the move direction, and the extra item is removed from the answer afterwards. For example,
    /// move 4 and fetch 0 is queried as move 4 and fetch 1.
    /// </summary>
    private bool HandleOneWayAction( JumpMoveAndFetchAsyncResult asyncResult,
      JumpMoveAndFetchParameters parameters )
    {
      var newParameters = parameters;

      var expectedFetchCount = parameters.ExpectedFetchCount;
      if( parameters.ExpectedFetchCount == 0 )
      {
        // A move of 0 counts as forward and fetches one item forward.
        expectedFetchCount = ( Math.Sign( parameters.ExpectedMoveCount ) >= 0 ) ? 1 : -1;

        newParameters = parameters.CreateWithNewFetchCount( expectedFetchCount );
      }

      Func<AsyncCallback, object, IAsyncResult> beginDelegate = ( cb, st ) =>
        this.BeginJumpMoveAndFetchOneWay( newParameters, cb, st );

      Func<AsyncResult, IAsyncResult, DependentCallResult> endDelegate = ( par, iar ) =>
      {
        var newAsyncResult = (JumpMoveAndFetchAsyncResult)iar;
        var newResult = this.EndJumpMoveAndFetchOneWay( newAsyncResult );

        // The fetch counts differ only when the one-item substitute was used. In that case the
        // fetched item is dropped: an empty list when the move succeeded, null otherwise.
        if( ( newResult != null ) && ( parameters.ExpectedFetchCount != newParameters.ExpectedFetchCount ) )
        {
          var newData = newResult.Result ? new List<T>() : null;
          // Rebuilt against the outer async result par while keeping the move count, end position,
          // offset and total count from the one-way call.
          var result = new JumpMoveAndFetchResult<T>( (JumpMoveAndFetchAsyncResult)par,
            newResult.ActualMoveCount, newData, newResult.Result, newResult.EndPositionObject, newResult.EndPositionOffset, newResult.TotalCount );

          return new DependentCallResult( result );
        }
        return new DependentCallResult( newResult );
      };

      // Start runs the begin delegate and then the end delegate; the value carried by the returned
      // DependentCallResult is what EndJumpMoveAndFetch reads back with GetCallResult.
      asyncResult.Start( beginDelegate, endDelegate );
      return true;
    }


    /// <summary>
    /// Builds one query per stat function, filling slots that cannot be queried with a
    /// NotSupportedStatFunctionException result. The remaining queries run one after another: each
    /// completion fills the first empty slot and, if another empty slot remains, chains the next
    /// query.
    /// </summary>
    private void HandleStatFunction( AsyncResult asyncResult, StatParameters parameters )
    {
      var statFunctions = parameters.StatFunctions.ToArray();
      var groupValues   = parameters.GroupValues.ToArray();

      var queriesParameters = new StatQueryParameters[ statFunctions.Length ];
      var statResults       = new StatResult[ statFunctions.Length ];

      var context = parameters.Context;
      // Snapshot so every function in this loop sees the same disposal state; the chained steps
      // below read m_disposed afresh.
      var disposed = m_disposed;
      for( int i = 0; i < statFunctions.Length; i++ )
      {
        StatQueryParameters queryParameters = new StatQueryParameters();
        StatResult statResult = null;

        // both (still has groups and can't generate request)
        // or
        // (no groups and could not generate request)
        if( ( disposed )
        || ( ( groupValues.Length == 0 ) && ( !this.CreateStatRequest( context, statFunctions[ i ], out queryParameters ) ) )
        || ( ( groupValues.Length != 0 ) && ( !this.CreateStatRequest( context, statFunctions[ i ], (IList<object>)groupValues, out queryParameters ) ) ) )
        {
          statResult = new StatResult( new NotSupportedStatFunctionException() );
        }

        // Slots whose result is already set keep parameters that are never sent; only slots with a
        // null result are queried.
        queriesParameters[ i ] = queryParameters;
        statResults[ i ]       = statResult;
      }

      // If all stats were resolved directly, we're done.
      if( ( statResults.Length == 0 ) || ( statResults.All( statResult => statResult != null ) ) )
      {
        asyncResult.StartSync( new StatResults( statResults ) );
        return;
      }

      Func<AsyncCallback, object, IAsyncResult> invokeNextStatQuery = ( cb, st ) =>
      {
        // Picks the parameters of the first slot still without a result. retrieveStatResult fills
        // that same first empty slot, so queries and results line up: with three functions where
        // slot 1 failed, slot 0 is queried first and slot 2 next.
        var queryParametersToStart = statResults.Zip( queriesParameters, ( r, p ) => new { R = r, P = p } ).Where( item => item.R == null ).Select( item => item.P ).First();

        return m_dataSourceProvider.BeginExecuteStatQueryInternal(
          queryParametersToStart,
          cb,
          st );
      };


      // Wait that all stat are computed
      Func<AsyncResult, IAsyncResult, DependentCallResult> retrieveStatResult = null;
      // Assigned after declaration so the lambda can return itself as the end delegate of the next
      // chained step.
      retrieveStatResult = ( par, iar ) =>
      {
        var result = m_dataSourceProvider.EndExecuteStatQueryInternal( iar );

        // A null provider result is turned into a not-supported error for that slot rather than
        // being left empty.
        var statResult = result != null ? result.Result : new StatResult( new NotSupportedStatFunctionException() );

        // Skip stat pre-computed (probably because
        // we need to apply multiple times the same primitive stat for
        // different group values)
        var shouldCompute      = false;
        var firstMissingSpotted = false;
        for( int i = 0; i < statResults.Length; i++ )
        {
          if( statResults[ i ] == null )
          {
            if( !firstMissingSpotted )
            {
              statResults[ i ] = statResult;
              firstMissingSpotted = true;
            }
            else 
            {
              // After disposal, every remaining empty slot is failed instead of being queried, and
              // the loop runs on to the end.
              if( m_disposed )
              {
                statResults[ i ] = new StatResult( new NotSupportedStatFunctionException() );
              }
              else
              {
                shouldCompute = true;
                break;
              }
            }
          }
        }

        if( shouldCompute )
        {
          // A null value with new begin/end delegates tells Start to run another round for the
          // next empty slot.
          return new DependentCallResult( null, invokeNextStatQuery, retrieveStatResult );
        }
 
        return new DependentCallResult( new StatResults( statResults ) );
      };

      asyncResult.Start( invokeNextStatQuery, retrieveStatResult );
    }

    /// <summary>
    /// Runs a single-direction data query and stamps it with JumpMoveAndFetchOneWayCallId. After
    /// disposal it completes with null, which EndJumpMoveAndFetchOneWay turns into a null result. A
    /// request that cannot be built is treated as an internal error here.
    /// </summary>
    private JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetchOneWay(
      JumpMoveAndFetchParameters parameters,
      AsyncCallback callback,
      object state )
    {
      var asyncResult = new JumpMoveAndFetchAsyncResult( JumpMoveAndFetchOneWayCallId, callback, state, parameters );

      if( m_disposed )
      {
        asyncResult.StartSync( null );
        return asyncResult;
      }

      var context = parameters.Context;

      DataQueryParameters queryParameters;
      bool useNavigationFilter;
      if( !this.CreateDataRequest(
        context, parameters.SourcePosition, parameters.ExpectedMoveCount, parameters.ExpectedFetchCount,
        out queryParameters, out useNavigationFilter ) )
      {
        throw new DataInternalException();
      }

      Func<AsyncCallback, object, IAsyncResult> beginDelegate = ( cb, st ) =>
        m_dataSourceProvider.BeginExecuteDataQueryInternal( queryParameters, cb, st );

      Func<AsyncResult, IAsyncResult, DependentCallResult> endDelegate = ( par, iar ) =>
      {
        var dataResult = m_dataSourceProvider.EndExecuteDataQueryInternal( iar );

        // A navigation filter narrows the query to the rows past the start position, so the
        // provider's total no longer describes the whole source and is discarded.
        if( useNavigationFilter )
          dataResult.TotalCount = default( long? );

        if( !m_disposed )
        {
          Func<AsyncCallback, object, IAsyncResult> countBeginDelegate = ( cb, st ) => this.BeginCount(
            new CountParameters( context ), cb, st );
          Func<AsyncResult, IAsyncResult, DependentCallResult> countEndDelegate = ( p, ar ) =>
          {
            var countResult = this.EndCount( ar );
            // Only an exact count is copied into the data result; an estimate leaves TotalCount as
            // it was.
            if( ( countResult != null ) && ( !countResult.Count.IsEstimate ) )
              dataResult.TotalCount = countResult.Count.Value;

            return new DependentCallResult( dataResult );
          };

          // When no total is known and the provider is synchronous and can count, a second step
          // runs this enumerator's own count query before the data result is handed on.
          if( ( dataResult.TotalCount == null ) && ( m_dataSourceProvider.CanCount ) && ( !m_dataSourceProvider.IsAsynchronous ) )
            return new DependentCallResult( null, countBeginDelegate, countEndDelegate );
        }

        return new DependentCallResult( dataResult );
      };

      asyncResult.Start( beginDelegate, endDelegate );
      return asyncResult;
    }

    /// <summary>
    /// Converts the raw data query result into a move-and-fetch result: actual move, end position,
    /// offset from an edge, total count and success flag.
    /// </summary>
    private JumpMoveAndFetchResult<T> EndJumpMoveAndFetchOneWay( JumpMoveAndFetchAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( JumpMoveAndFetchOneWayCallId );
      var dataQueryResult = asyncResult.GetCallResult<DataQueryResult>();
      if( dataQueryResult == null )
        return null;

      long? actualMoveCount = null;
      EstimateInt64 totalCount = null;
      var endPositionObject = asyncResult.SourcePosition;
      RelativeOffset endPositionOffset = null;
      var data = ( dataQueryResult.Data != null ) ?
        dataQueryResult.Data.Cast<T>().ToList() : new List<T>();

      // Provider total wins. The inline count is used as a total only when a nonzero move was
      // asked from an out-of-bound start.
      if( dataQueryResult.TotalCount != null )
      {
        totalCount = (EstimateInt64)dataQueryResult.TotalCount.Value;
      }
      else if( ( dataQueryResult.InlineCount != null )
      && ( asyncResult.ExpectedMoveCount != 0 ) // Part of the requested count has not been fetched
      && ( asyncResult.SourcePosition.IsOutOfBound ) )
      {
        totalCount = (EstimateInt64)dataQueryResult.InlineCount.Value;
      }

      // Any returned item means the full move was made, and the end position is the last fetched
      // item. With no data, only a zero move is known to have succeeded.
      if( data.Count > 0 )
      {
        actualMoveCount = asyncResult.ExpectedMoveCount;
        endPositionObject = new ItemPosition( data.Last() );
      }
      else if( asyncResult.ExpectedMoveCount == 0 )
      {
        actualMoveCount = 0;
      }

      // Direction follows the sum of move and fetch, the same rule CreateDataRequest used when it
      // chose the sort order.
      bool isMoveForward = ( Math.Sign( asyncResult.ExpectedMoveCount + asyncResult.ExpectedFetchCount ) >= 0 );

      if( dataQueryResult.InlineCount != null )
      {
        var inlineCount = dataQueryResult.InlineCount.Value;

        // Count actually moved. Can be computed only if we have an inline count.
        // Ignoring out of bounds move when computing the actual move count.
        var actualMove = Math.Abs( actualMoveCount ?? 0 /* not already computed */ ) + Math.Max( 0, data.Count - 1 /* the last one is the ItemPosition */ );
        if( actualMove > 0 )
        {
          var startPositionIsOutOfBound = false;
          var sourcePosition = asyncResult.SourcePosition;
          startPositionIsOutOfBound |= ( ( isMoveForward ) && ( sourcePosition.IsBeforeFirst ) )
            || ( ( !isMoveForward ) && ( sourcePosition.IsAfterLast ) );
          // Corner case when we was not out of bound but we reach out of bound (n-container case)
          startPositionIsOutOfBound |= ( ( asyncResult.ExpectedMoveCount != 0 ) && ( sourcePosition is SortPosition ) );
          // One step is taken away when the start was the edge the move leaves from, or was a
          // SortPosition with a nonzero move.
          if( startPositionIsOutOfBound )
            --actualMove;
        }

        var offsetReferencePoint = isMoveForward ? ReferencePoint.AfterLast : ReferencePoint.BeforeFirst;
        // Offset from the far edge. For a forward move with inline count 10 and actualMove 4, this
        // is 6 from AfterLast.
        endPositionOffset = new RelativeOffset( inlineCount - actualMove, offsetReferencePoint );

        // No data and a nonzero move: the move is taken as the inline count, plus one when the
        // total is 0, the source is a SortPosition or it is out of bound. For example, forward
        // from a SortPosition with inline count 7 gives +8.
        if( actualMoveCount == null )
        {
          var sourcePosition = asyncResult.SourcePosition;
          var offset = 0;
          if( ( totalCount == 0L ) || ( sourcePosition is SortPosition ) || ( sourcePosition.IsOutOfBound ) )
            ++offset;

          var moveCount = inlineCount + offset;
          actualMoveCount = isMoveForward ? moveCount : -moveCount;
        }
      }

      if( asyncResult.ExpectedFetchCount == 0 )
        data.Clear();

      var gotEnoughMove = ( actualMoveCount != null ) && ( actualMoveCount == asyncResult.ExpectedMoveCount );
      // Fetch direction is compared by sign. Fetch -3 with 3 items gives 3 * -1 = -3 and passes; 2
      // items gives -2 and fails.
      var gotEnoughFetch = ( ( data.Count * Math.Sign( asyncResult.ExpectedFetchCount ) ) == asyncResult.ExpectedFetchCount );

      // A short move or short fetch means the source ended, so the end position becomes the edge
      // in the move direction.
      if( ( !gotEnoughMove ) || ( !gotEnoughFetch ) )
        endPositionObject = isMoveForward ? (SourcePosition)SourcePosition.AfterLast : (SourcePosition)SourcePosition.BeforeFirst;

      IList<T> responseData = data;
      var sourcePositionIsOutOfBound = endPositionObject.IsOutOfBound;
      // At an edge the offset is reset to 0 from that edge, and an empty item list is reported as
      // null.
      if( sourcePositionIsOutOfBound )
      {
        if( data.Count <= 0 )
          responseData = null;

        var endPositionReferencePoint = endPositionObject.IsBeforeFirst ?
          ReferencePoint.BeforeFirst : ReferencePoint.AfterLast;
        endPositionOffset = new RelativeOffset( 0, endPositionReferencePoint );
      }

      // Success requires the full move, the full fetch and an end position that is not out of
      // bound.
      var result = ( gotEnoughMove ) && ( gotEnoughFetch ) && ( !sourcePositionIsOutOfBound );

      return new JumpMoveAndFetchResult<T>(
        asyncResult: asyncResult,
        actualMoveCount: actualMoveCount,
        data: responseData,
        result: result,
        endPositionObject: endPositionObject,
        endPositionOffset: endPositionOffset,
        totalCount: totalCount );
    }

    /// <summary>
    /// With no start position, all items passing the filter are counted. Otherwise the start
    /// position's sorting reference must match the start of the current sort order, and the count
    /// is taken either inside the group given by its sort values (TargetGroup) or from the position
    /// onward.
    /// </summary>
    private bool CreateCountRequest( CountParameters parameters, out CountQueryParameters queryParameters )
    {
      queryParameters = default( CountQueryParameters );

      // A provider that cannot count makes the request unbuildable, which BeginCount turns into a
      // synchronous null result.
      if( !m_dataSourceProvider.CanCount )
        return false;

      DataSourceContext context = parameters.Context;
      SortPosition startPosition = parameters.StartPosition;

      if( startPosition == null )
      {
        return this.CreateCountRequest( context, out queryParameters );
      }

      var prefixSortOrder = this.GetCurrentSortOrder( context ).Take( startPosition.SortingReference.Count );

      if( !prefixSortOrder.SequenceEqual( startPosition.SortingReference ) )
      {
        throw new DataInternalException();
      }

      if( parameters.TargetGroup )
      {
        return this.CreateCountRequest( context, startPosition.SortValues, out queryParameters );
      }

      return this.CreateCountRequest( context, startPosition.SortValues, startPosition.StartPosition, out queryParameters );
    }

    private bool CreateCountRequest( DataSourceContext context, out CountQueryParameters queryParameters )
    {
      // Only the context filter applies; no sort, jump or filter group is needed for a plain
      // count.
      var filterRequest = this.CreateFilterRequest( context.FilterContext, null );

      queryParameters = new CountQueryParameters( null, filterRequest, null, null );

      return true;
    }


    /// <summary>
    /// Counts the rows from a sort-value position onward, either with a provider jump or, when
    /// jumping is not available, with a navigation filter expression added to the context filter.
    /// </summary>
    private bool CreateCountRequest( DataSourceContext context, IList<object> sortValues, StartPosition startPosition, out CountQueryParameters queryParameters )
    {
      queryParameters = default( CountQueryParameters );

      // The sort order is cut to as many fields as there are values, so the check below fails when
      // values outnumber the sort fields.
      var sortOrder = this.GetCurrentSortOrder( context ).Take( sortValues.Count ).ToList();

      if( sortValues.Count == 0 )
        throw new ArgumentException( "At least one value must be specified.", "sortValues" );
      else if( sortOrder.Count != sortValues.Count )
        throw new ArgumentException( "The number of values must be lesser than or equal to the number of fields.", "sortValues" );

      // Check for a jump request.
      JumpRequest jumpRequest = null;
      SortRequest sortRequest = null;
      FilterExpressionBase filterExpression = null;

      bool startBefore = ( startPosition == StartPosition.Before );

      if( m_dataSourceProvider.CanJump )
      {
        var position = startBefore ? JumpStartPosition.Before : JumpStartPosition.After;

        var values = sortValues.Select( value => new JumpValue( value ) );
        jumpRequest = new JumpRequest( values, position );

        sortRequest = new SortRequest( sortOrder );
      }
      else
      {
        // Without jump support the position must be expressed as a filter, which needs the
        // provider to support the navigation filter for these fields.
        if( !NavigationFilterUtils.IsSupported( m_dataSourceProvider, sortOrder ) )
          return false;

        filterExpression = NavigationFilterUtils.CreateFilterExpression( sortOrder, sortValues, false, startBefore );
      }

      // Sort support is checked only on the jump path, because the filter path sends no sort
      // request.
      if( ( sortRequest != null ) && ( !m_dataSourceProvider.IsSortOrderSupported( sortRequest.SortDescriptions ) ) )
        return false;

      var filterRequest = this.CreateFilterRequest( context.FilterContext, filterExpression );

      queryParameters = new CountQueryParameters(
        sortOrder: sortRequest,
        filter: filterRequest,
        jump: jumpRequest,
        filterGroup: null );

      return true;
    }

    /// <summary>
    /// Counts only the rows inside the group identified by the sort values, using a provider
    /// filter-group request when available and a navigation filter otherwise.
    /// </summary>
    private bool CreateCountRequest( DataSourceContext context, IList<object> sortValues, out CountQueryParameters queryParameters )
    {
      queryParameters = default( CountQueryParameters );

      var sortOrder = this.GetCurrentSortOrder( context ).Take( sortValues.Count ).ToList();

      if( sortValues.Count == 0 )
        throw new ArgumentException( "At least one value must be specified.", "sortValues" );
      else if( sortOrder.Count != sortValues.Count )
        throw new ArgumentException( "The number of values must be lesser than or equal to the number of fields.", "sortValues" );

      // Check for a filter group request.
      FilterGroupRequest filterGroupRequest = null;
      SortRequest sortRequest = null;
      FilterExpressionBase filterExpression = null;

      if( m_dataSourceProvider.CanFilterGroup )
      {
        var values = sortValues.Select( value => new FilterGroupValue( value ) );
        filterGroupRequest = new FilterGroupRequest( values );

        sortRequest = new SortRequest( sortOrder );
      }
      else
      {
        if( !NavigationFilterUtils.IsSupported( m_dataSourceProvider, sortOrder ) )
          return false;

        // This overload passes only the sort order and values, unlike the positional overloads
        // that also pass a start side.
        filterExpression = NavigationFilterUtils.CreateFilterExpression( sortOrder, sortValues );
      }

      if( ( sortRequest != null ) && ( !m_dataSourceProvider.IsSortOrderSupported( sortRequest.SortDescriptions ) ) )
        return false;

      var filterRequest = this.CreateFilterRequest( context.FilterContext, filterExpression );

      queryParameters = new CountQueryParameters(
        sortOrder: sortRequest,
        filter: filterRequest,
        jump: null,
        filterGroup: filterGroupRequest );

      return true;
    }

    /// <summary>
    /// A start position is required. Its sorting reference must match the current sort order by
    /// property name only; directions are not compared, unlike in CreateCountRequest. Empty sort
    /// values ask for the top-level counts of groupLevelCount levels; otherwise counts are taken
    /// inside the group (TargetGroup) or from the position onward.
    /// </summary>
    private bool CreateGroupCountRequest( CountParameters parameters, out GroupCountQueryParameters queryParameters )
    {
      queryParameters = default( GroupCountQueryParameters );

      var startPosition = parameters.StartPosition;

      if( startPosition == null )
      {
        throw new DataInternalException();
      }

      // A provider without group-count support makes the request unbuildable, and BeginGroupCount
      // answers with a synchronous null.
      if( !m_dataSourceProvider.CanGroupCount )
        return false;

      var context        = parameters.Context;
      var groupLevelCount = startPosition.SortingReference.Count;
      var prefixSortOrder = this.GetCurrentSortOrder( context ).Select( sd => sd.PropertyName ).Take( groupLevelCount ).ToList();
      if( groupLevelCount < 0 || groupLevelCount > prefixSortOrder.Count || !prefixSortOrder.SequenceEqual( startPosition.SortingReference.Select( sd => sd.PropertyName ) ) )
      {
        throw new DataInternalException();
      }

      var sortValues = startPosition.SortValues;
      // We dont have group value we just want the top level group count
      if( sortValues.Count == 0 ) 
      {
        return this.CreateGroupCountRequest( context, groupLevelCount, out queryParameters );
      }

      if( parameters.TargetGroup )
      {
        return this.CreateGroupCountRequest( context, groupLevelCount, sortValues, out queryParameters );
      }

      // The positional case sorts by the start position's own sorting reference rather than by the
      // context's sort order.
      return this.CreateGroupCountRequest( context.FilterContext, startPosition.SortingReference, sortValues, startPosition.StartPosition, out queryParameters );
    }

    /// <summary>
    /// Groups by the first groupLevelCount sort fields with only the context filter applied.
    /// </summary>
    private bool CreateGroupCountRequest( DataSourceContext context, int groupLevelCount, out GroupCountQueryParameters queryParameters )
    {
      queryParameters = default( GroupCountQueryParameters );

      var sortOrder = this.GetCurrentSortOrder( context ).Take( groupLevelCount ).ToList();

      if( groupLevelCount < 0 || groupLevelCount > sortOrder.Count )
        throw new DataInternalException();
      var sortRequest = new SortRequest( sortOrder );

      var filterRequest = this.CreateFilterRequest( context.FilterContext, null );

      queryParameters = new GroupCountQueryParameters(
        filter: filterRequest,
        jump: null,
        filterGroup: null,
        sortOrder: sortRequest,
        skip: null,
        take: null );

      return true;
    }

    /// <summary>
    /// Group counts from a sort-value position onward. Sort support is checked first, then a jump
    /// or a navigation filter marks where counting starts.
    /// </summary>
    private bool CreateGroupCountRequest( DataSourceFilterContext context,
      IList<SortDescription> sortOrder,
      IList<object> groupValues,
      StartPosition startPosition,
      out GroupCountQueryParameters queryParameters )
    {
      queryParameters = default( GroupCountQueryParameters );

      if( sortOrder == null )
        throw new ArgumentNullException( "sortOrder" );
      else if( sortOrder.Count == 0 )
        throw new DataInternalException();

      if( groupValues.Count == 0 )
        throw new ArgumentException( "At least one value must be specified.", "groupValues" );
      else if( groupValues.Count > sortOrder.Count )
        throw new ArgumentException( "The number of values must be lesser than or equal to the number of fields.", "groupValues" );

      // Unlike the count overloads, sort support is required on both the jump and filter paths,
      // since a sort request is always sent.
      if( !m_dataSourceProvider.IsSortOrderSupported( sortOrder ) )
        return false;

      // Check for a jump request.
      JumpRequest jumpRequest = null;
      FilterExpressionBase filterExpression = null;

      bool startBefore = ( startPosition == StartPosition.Before );

      if( m_dataSourceProvider.CanJump )
      {
        var position = startBefore ? JumpStartPosition.Before : JumpStartPosition.After;

        var values = groupValues.Select( value => new JumpValue( value ) );
        jumpRequest = new JumpRequest( values, position );
      }
      else
      {
        if( !NavigationFilterUtils.IsSupported( m_dataSourceProvider, sortOrder ) )
          return false;

        filterExpression = NavigationFilterUtils.CreateFilterExpression( sortOrder, groupValues, false, startBefore );
      }

      var sortRequest = new SortRequest( sortOrder );
      var filterRequest = this.CreateFilterRequest( context, filterExpression );

      queryParameters = new GroupCountQueryParameters(
        filter: filterRequest,
        jump: jumpRequest,
        filterGroup: null,
        sortOrder: sortRequest,
        skip: null,
        take: null );

      return true;
    }

    /// <summary>
    /// Group counts limited to the group matching groupValues, sorted by the first groupLevelCount
    /// fields of the current order.
    /// </summary>
    private bool CreateGroupCountRequest( DataSourceContext context, int groupLevelCount, IList<object> groupValues, out GroupCountQueryParameters queryParameters )
    {
      queryParameters = default( GroupCountQueryParameters );

    var sortOrder = this.GetCurrentSortOrder( context ).Take( groupLevelCount ).ToList();
      
    if( groupLevelCount < 0 || groupLevelCount > sortOrder.Count )
        throw new DataInternalException();

      if( groupValues.Count == 0 )
        throw new ArgumentException( "At least one value must be specified.", "groupValues" );
      else if( groupValues.Count > sortOrder.Count )
        throw new ArgumentException( "The number of values must be lesser than or equal to the number of fields.", "groupValues" );

      if( !m_dataSourceProvider.IsSortOrderSupported( sortOrder ) )
        return false;

      // Check for a filter request.
      FilterGroupRequest filterGroupRequest = null;
      FilterExpressionBase filterExpression = null;

      // A filter-group request carries the group values when the provider supports it; otherwise
      // an equality-style navigation filter is built.
      if( m_dataSourceProvider.CanFilterGroup )
      {
        var values = groupValues.Select( value => new FilterGroupValue( value ) );
        filterGroupRequest = new FilterGroupRequest( values );
      }
      else
      {
        if( !NavigationFilterUtils.IsSupported( m_dataSourceProvider, sortOrder ) )
          return false;

        filterExpression = NavigationFilterUtils.CreateFilterExpression( sortOrder, groupValues );
      }

      var sortRequest = new SortRequest( sortOrder );
      var filterRequest = this.CreateFilterRequest( context.FilterContext, filterExpression );

      queryParameters = new GroupCountQueryParameters(
        filter: filterRequest,
        jump: null,
        filterGroup: filterGroupRequest,
        sortOrder: sortRequest,
        skip: null,
        take: null );

      return true;
    }

    /// <summary>
    /// Turns a move and fetch into sort, skip, take and a jump, item jump or filter. A fetch of 0
    /// is refused. A backward move reverses every sort direction, so the provider always reads
    /// forward with positive skip and take.
    /// </summary>
    private bool CreateDataRequest(
      DataSourceContext context, SourcePosition startPosition, long moveCount, int fetchCount,
      out DataQueryParameters queryParameters, out bool useNavigationFilter )
    {
      queryParameters = default( DataQueryParameters );
      useNavigationFilter = false;

      if( fetchCount == 0 )
        return false;

      var isMoveForward = ( Math.Sign( moveCount + fetchCount ) >= 0 );
      var sortOrder = this.GetCurrentSortOrder( context, !isMoveForward ).ToList();
      if( !m_dataSourceProvider.IsSortOrderSupported( sortOrder ) )
        return false;

      var sortRequest = new SortRequest( sortOrder );

      ItemJumpRequest itemJumpRequest = null;
      JumpRequest jumpRequest = null;
      FilterExpressionBase filterExpression = null;
      // From an edge, the first step lands on the first item, so the skip is one less than the
      // move: move 3 from BeforeFirst becomes skip 2.
      if( startPosition.IsOutOfBound )
      {
        if( moveCount == 0 )
          throw new DataInternalException();

        // A zero move from an edge was rejected just above, so the sign here is never zero.
        moveCount += -Math.Sign( moveCount );
      }
      else if( startPosition is ItemPosition )
      {
        var itemPosition = (ItemPosition)startPosition;
        var item = itemPosition.Item as T;
        if( item == null )
          throw new DataInternalException();

        // From an item, the skip counts from that item, so the move is kept as is.
        itemJumpRequest = new ItemJumpRequest( item );
      }
      else if( startPosition is SortPosition )
      {
        // A SortPosition lies between items, so, as at an edge, one step is used up reaching the
        // first item.
        moveCount += -Math.Sign( moveCount );

        var sortPosition = (SortPosition)startPosition;
        // The start side is flipped when reading backward over the reversed order. For example,
        // Before with a forward move gives false and jumps Before; Before with a backward move
        // gives true and jumps After.
        var isTargetAfterFirst = ( sortPosition.StartPosition == StartPosition.Before ^ isMoveForward );

        if( m_dataSourceProvider.CanJump )
        {
          var values = sortPosition.SortValues.Select( value => new JumpValue( value ) );
          var position = isTargetAfterFirst ? JumpStartPosition.After : JumpStartPosition.Before;
          jumpRequest = new JumpRequest( values, position );
        }
        else if( !m_dataSourceProvider.IsPrimaryKeyVolatile )
        {
          var sortValues = sortPosition.SortValues;
          var subSortOrder = sortOrder.Take( sortValues.Count ).ToList();

          if( sortValues.Count > subSortOrder.Count )
            throw new DataInternalException();

          var notIsTargetAfterFirst = !(isTargetAfterFirst);
          filterExpression = NavigationFilterUtils.CreateFilterExpression( subSortOrder, sortValues, false, notIsTargetAfterFirst );
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }

      SkipRequest skipRequest = null;
      // A zero skip is left out of the query.
      if( moveCount != 0 )
        skipRequest = new SkipRequest( Math.Abs( moveCount ) );

      var filterRequest = this.CreateFilterRequest( context.FilterContext, filterExpression );

      var takeRequest = new TakeRequest( Math.Abs( fetchCount ) );

      // Reported to the caller so that a total count narrowed by this filter can be dropped.
      useNavigationFilter = ( filterExpression != null );

      queryParameters = new DataQueryParameters(
        take: takeRequest,
        skip: skipRequest,
        sortOrder: sortRequest,
        filter: filterRequest,
        itemJump: itemJumpRequest,
        jump: jumpRequest );

      return true;
    }

    /// <summary>
    /// The stat runs over every row passing the context filter.
    /// </summary>
    private bool CreateStatRequest( DataSourceContext context, StatFunction statFunction, out StatQueryParameters queryParameters )
    {
      var filterRequest = this.CreateFilterRequest( context.FilterContext, null );

      var statRequest = new StatRequest( statFunction );

      queryParameters = new StatQueryParameters(
        stat: statRequest,
        sortOrder: null,
        filter: filterRequest,
        filterGroup: null );

      return true;
    }

    /// <summary>
    /// The stat runs only over the group identified by sortValues, through a filter group when
    /// supported and a navigation filter otherwise.
    /// </summary>
    private bool CreateStatRequest( DataSourceContext context, StatFunction statFunction, IList<object> sortValues, out StatQueryParameters queryParameters )
    {
      queryParameters = default( StatQueryParameters );

      var sortOrder = this.GetCurrentSortOrder( context ).Take( sortValues.Count ).ToList();

      if( sortValues.Count == 0 )
        throw new ArgumentException( "At least one value must be specified.", "sortValues" );
      else if( sortOrder.Count != sortValues.Count )
        throw new ArgumentException( "The number of values must be lesser than or equal to the number of fields.", "sortValues" );

      // Check for a filter group request.
      FilterGroupRequest filterGroupRequest = null;
      SortRequest sortRequest = null;
      FilterExpressionBase filterExpression = null;

      if( m_dataSourceProvider.CanFilterGroup )
      {
        var values = sortValues.Select( value => new FilterGroupValue( value ) );
        filterGroupRequest = new FilterGroupRequest( values );

        sortRequest = new SortRequest( sortOrder );
      }
      else
      {
        if( !NavigationFilterUtils.IsSupported( m_dataSourceProvider, sortOrder ) )
          return false;

        filterExpression = NavigationFilterUtils.CreateFilterExpression( sortOrder, sortValues );
      }

      // Sort support matters only on the filter-group path, where a sort request is sent.
      if( ( sortRequest != null ) && ( !m_dataSourceProvider.IsSortOrderSupported( sortRequest.SortDescriptions ) ) )
        return false;

      var filterRequest = this.CreateFilterRequest( context.FilterContext, filterExpression );

      var statRequest = new StatRequest( statFunction );
      queryParameters = new StatQueryParameters(
        stat: statRequest,
        sortOrder: sortRequest,
        filter: filterRequest,
        filterGroup: filterGroupRequest );

      return true;
    }

    /// <summary>
    /// Every request builder takes its fields from the context's complete sort order; a null
    /// context is rejected here.
    /// </summary>
    private IEnumerable<SortDescription> GetCurrentSortOrder( DataSourceContext context )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      return context.GetCurrentCompleteSortOrder();
    }

    /// <summary>
    /// Yields the sort order, with each direction flipped when reverse is true. Being an iterator,
    /// it runs the null-context check only when enumerated.
    /// </summary>
    private IEnumerable<SortDescription> GetCurrentSortOrder( DataSourceContext context, bool reverse )
    {
      var sortOrder = this.GetCurrentSortOrder( context );
      foreach( var sortDescription in sortOrder )
      {
        if( reverse )
          yield return new SortDescription( sortDescription.PropertyName, ( sortDescription.Direction == ListSortDirection.Ascending ) ? ListSortDirection.Descending : ListSortDirection.Ascending );
        else
          yield return sortDescription;
      }
    }

    /// <summary>
    /// A null callback stays null. Otherwise m_disposed is read when the provider completes, and
    /// the caller is not notified if disposal happened in between.
    /// </summary>
    private AsyncCallback GetMiddleTierCallback( AsyncCallback callback )
    {
      if( callback == null )
        return null;

      return ( asyncResult ) =>
        {
          if( !m_disposed )
            callback( asyncResult );
        };
    }


    /// <summary>
    /// Keeps only added items that pass the current filter. The original event is forwarded when
    /// all pass or when no filter exists, a new Add event carries a partial subset, and nothing is
    /// sent when none pass.
    /// </summary>
    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsAdded( DataSourceFilterContext context, DataSourceChangedEventArgs e )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( ( e.NewItems == null ) || ( e.NewItems.Count == 0 ) )
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      var results = new List<DataSourceChangedEventArgs>( 1 );

      var filterPredicate = this.CreateFilterPredicate( context );
      if( filterPredicate != null )
      {
        // Cast<T> requires every added item to be a T.
        var filteredItems = e.NewItems.Cast<T>().Where( item => filterPredicate( item ) ).Select( item => (object)item ).ToList();

        if( filteredItems.Count == e.NewItems.Count )
          results.Add( e );
        else if( filteredItems.Count > 0 )
          results.Add( new DataSourceChangedEventArgs( DataSourceChangedAction.Add, filteredItems, null ) );
      }
      else
        results.Add( e );

      return results;
    }

    /// <summary>
    /// Mirrors the Add case for removed items: removals of items the filter already hid are not
    /// reported.
    /// </summary>
    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsRemoved( DataSourceFilterContext context, DataSourceChangedEventArgs e )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( ( e.OldItems == null ) || ( e.OldItems.Count == 0 ) )
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      var results = new List<DataSourceChangedEventArgs>( 1 );

      var filterPredicate = this.CreateFilterPredicate( context );
      if( filterPredicate != null )
      {
        var filteredItems = e.OldItems.Cast<T>().Where( item => filterPredicate( item ) ).Select( item => (object)item ).ToList();

        if( filteredItems.Count == e.OldItems.Count )
          results.Add( e );
        else if( filteredItems.Count > 0 )
          results.Add( new DataSourceChangedEventArgs( DataSourceChangedAction.Remove, null, filteredItems ) );
      }
      else
        results.Add( e );

      return results;
    }

    /// <summary>
    /// Pairs old and new items by index. Both passing gives a Replace, only the old passing a
    /// Remove, only the new passing an Add, and neither is dropped. Results are ordered Replace,
    /// Add, Remove.
    /// </summary>
    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsReplaced( DataSourceFilterContext context, DataSourceChangedEventArgs e )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( e.OldItems.Count == 0 )
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      List<DataSourceChangedEventArgs> results = new List<DataSourceChangedEventArgs>();

      var filterPredicate = this.CreateFilterPredicate( context );
      if( filterPredicate != null )
      {
        List<object> addedItems = new List<object>();
        List<object> removedItems = new List<object>();
        List<object> replacedOldItems = new List<object>();
        List<object> replacedNewItems = new List<object>();

        // The pairing walks NewItems, so each old item is matched with the new item at the same
        // index.
        var count = e.NewItems.Count;
        for( int i = 0; i < count; i++ )
        {
          var oldItem = (T)e.OldItems[ i ];
          var newItem = (T)e.NewItems[ i ];

          var oldMatched = true;
          var newMatched = true;

          if( filterPredicate != null )
          {
            oldMatched = filterPredicate( oldItem );
            newMatched = filterPredicate( newItem );
          }

          if( ( oldMatched == true ) && ( newMatched == true ) )
          {
            replacedOldItems.Add( oldItem );
            replacedNewItems.Add( newItem );
          }
          else if( oldMatched == true )
            removedItems.Add( oldItem );
          else if( newMatched == true )
            addedItems.Add( newItem );
        }

        // If every pair stayed inside the filter, the original event is forwarded untouched.
        if( replacedOldItems.Count == count )
          results.Add( e );
        else
        {
          if( replacedOldItems.Count > 0 )
            results.Add( new DataSourceChangedEventArgs( DataSourceChangedAction.Replace, replacedNewItems, replacedOldItems ) );

          if( addedItems.Count > 0 )
            results.Add( new DataSourceChangedEventArgs( DataSourceChangedAction.Add, addedItems, null ) );

          if( removedItems.Count > 0 )
            results.Add( new DataSourceChangedEventArgs( DataSourceChangedAction.Remove, null, removedItems ) );

        }
      }
      else
        results.Add( e );

      return results;
    }

    /// <summary>
    /// Item-change events are not filtered; they are forwarded whenever they carry any items.
    /// </summary>
    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsChanged( DataSourceChangedEventArgs e )
    {
      if( ( e.ItemsChanged == null ) || ( e.ItemsChanged.Count == 0 ) )
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      return new DataSourceChangedEventArgs[] { e };
    }


    /// <summary>
    /// Returns null when there is nothing to filter. The context Filter delegate receives
    /// item.Data, while the compiled FilterExpression receives the raw item itself; when both
    /// exist, an item must pass both.
    /// </summary>
    private Func<T, bool> CreateFilterPredicate( DataSourceFilterContext context )
    {
      if( ( context == null ) || ( ( context.Filter == null ) && ( context.FilterExpression == null ) ) )
        return null;

      Func<T, bool> filterPredicate = null;
      if( context.Filter != null )
      {
        var filter = context.Filter;
        filterPredicate = item => filter( item.Data );
      }

      Func<T, bool> filterExpressionPredicate = null;
      if( context.FilterExpression != null )
      {
        var predicateBuilder = new PredicateBuilder( context.FilterExpression ) { };
        // The expression is compiled against the provider's element type, with member types
        // resolved through the provider.
        var newFilterExpressionPredicate = predicateBuilder.ToPredicate<object>( m_dataSourceProvider.ElementType, m_dataSourceProvider.GetElementMemberType );
        
        filterExpressionPredicate = item => newFilterExpressionPredicate( item );
      }

      if( filterPredicate == null )
        return filterExpressionPredicate;

      if( filterExpressionPredicate == null )
        return filterPredicate;

      return item => filterPredicate( item ) && filterExpressionPredicate( item );
    }

    /// <summary>
    /// ANDs the context's filter expression with the navigation expression, if any, and keeps the
    /// Filter delegate beside it. Returns null when neither a delegate nor an expression remains,
    /// so the query sends no filter.
    /// </summary>
    private FilterRequest CreateFilterRequest( DataSourceFilterContext context,
      FilterExpressionBase filterExpression )
    {
      var predicate = context.Filter;

      var finalFilterExpression = context.FilterExpression;
      if( filterExpression != null )
      {
        if( finalFilterExpression != null )
          finalFilterExpression = new AndFilterExpression( finalFilterExpression, filterExpression );
        else
          finalFilterExpression = filterExpression;
      }

      if( ( predicate == null ) && ( finalFilterExpression == null ) )
        return null;

      return new FilterRequest( predicate, finalFilterExpression );
    }

    /// <summary>
    /// The flag is set before base disposal so that pending callbacks, chained steps and later
    /// Begin calls see it.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      m_disposed = true;
      base.Dispose( disposing );
    }
  }
}
