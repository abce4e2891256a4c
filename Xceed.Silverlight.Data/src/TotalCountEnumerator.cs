/*
 * Adds a total count to jump-move-fetch results that lack one. BeginJumpMoveAndFetch chains two
 * steps: the child's fetch, then BeginGetTotalCount. That step passes the fetch result through
 * when it already carries a count; otherwise it issues a count with the same context and copies
 * the result with that total.
 */
using System;

namespace Xceed.Silverlight.Data
{
  internal class TotalCountEnumerator<T> : AsyncParentEnumerator<T>
  {
    internal TotalCountEnumerator( IAsyncEnumerator childEnumerator )
      : base( childEnumerator )
    {
    }

    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch(
      JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state )
    {
      var result = new JumpMoveAndFetchAsyncResult( JumpMoveAndFetchCallId, callback, state, parameters );

      var context = parameters.Context;
      result.AddDependentCall(
        ( cb, st ) => this.BaseBeginJumpMoveAndFetch( parameters, cb, st ),
        ( par, iar ) => new DependentCallResult( this.BaseEndJumpMoveAndFetch(
          ( JumpMoveAndFetchAsyncResult )iar ) ) );

      // The st argument is cast to the fetch result, so this step relies on the chain handing it
      // the first step's output as state.
      result.AddDependentCall(
        ( cb, st ) => this.BeginGetTotalCount( context, ( JumpMoveAndFetchResult<T> )st, cb, st ),
        ( par, iar ) => new DependentCallResult( this.EndGetTotalCount( iar ) ) );

      result.Start();
      return result;
    }

    private IAsyncResult BeginGetTotalCount( DataSourceContext context, JumpMoveAndFetchResult<T> dataResult,
      AsyncCallback callback, object state )
    {
      var result = new AsyncResult( GetTotalCountCallId, callback, state );
      // Completes at once with the fetch result unchanged after disposal, for a null result, or
      // when TotalCount is already set, so no extra count is issued.
      if( m_disposed || ( dataResult == null ) || ( dataResult.TotalCount != null ) )
      {
        result.StartSync( dataResult );
      }
      else
      {
        result.Start(
          ( cb, st ) => this.BeginCount( new CountParameters( context ), cb, st ),
          ( par, iar ) =>
          {
            var count = this.EndCount( iar );
            // A missing count leaves the original result, still without a total.
            if( ( count == null ) || ( count.Count == null ) )
            {
              return new DependentCallResult( dataResult );
            }

            // Copies every field of the fetched result and supplies count.Count as the total; for
            // example, a page of 20 items from a source of 500 gets TotalCount 500.
            var newResult = new JumpMoveAndFetchResult<T>( dataResult.SourcePosition, dataResult.ApproximateMove,
              dataResult.ExpectedMoveCount, dataResult.ExpectedFetchCount, dataResult.ActualMoveCount,
              dataResult.FetchedItems, dataResult.Result, dataResult.EndPositionObject,
              dataResult.EndPositionOffset, count.Count );
            return new DependentCallResult( newResult );
          } );

      }

      return result;
    }

    private JumpMoveAndFetchResult<T> EndGetTotalCount( IAsyncResult asyncResult )
    {
      AsyncResultsExtensions.ValidateCallEnd( asyncResult, GetTotalCountCallId );
      return asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
    }

    public override JumpMoveAndFetchResult<T> EndJumpMoveAndFetch(
      JumpMoveAndFetchAsyncResult asyncResult )
    {
      AsyncResultsExtensions.ValidateCallEnd( asyncResult, JumpMoveAndFetchCallId );
      return asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
    }

    private JumpMoveAndFetchAsyncResult BaseBeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters,
      AsyncCallback callback, object state )
    {
      return base.BeginJumpMoveAndFetch( parameters, callback, state );
    }

    private JumpMoveAndFetchResult<T> BaseEndJumpMoveAndFetch(
      JumpMoveAndFetchAsyncResult asyncResult )
    {
      return base.EndJumpMoveAndFetch( asyncResult );
    }

    protected override void Dispose( bool disposing )
    {
      // Read by BeginGetTotalCount so that a fetch finishing after disposal is not followed by a
      // count.
      m_disposed = true;
      base.Dispose( disposing );
    }

    /// <summary>
    /// One id per call kind, so EndJumpMoveAndFetch and EndGetTotalCount each check results against
    /// their own Begin method.
    /// </summary>
    private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
    private static readonly Guid GetTotalCountCallId = DataUtils.CreateCallId();
    private bool m_disposed;
  }
}
