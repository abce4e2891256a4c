/*
 * Wraps a child async enumerator and turns its count, group-count, stat and jump-move-fetch calls
 * into blocking calls. Each Begin method starts the child's call with no callback, waits on it
 * through Wait, and then passes the child's value to StartSync on a new result tagged with this
 * class's call id. The matching End method checks that id and reads the stored value back. Dispose
 * sets a flag that Wait polls, so a blocked caller returns within about one poll interval.
 */
using System;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  internal class FullySyncAsyncEnumerator<T> : AsyncParentEnumerator<T>
  {
    /// <summary>
    /// Poll interval for Wait; a disposal is noticed only between timeouts, so at most this long
    /// after it happens.
    /// </summary>
    private static readonly TimeSpan WaitTimeOut = TimeSpan.FromSeconds(1);

    internal FullySyncAsyncEnumerator( IAsyncEnumerator childEnumerator )
      : base( childEnumerator )
    {
    }

    /// <summary>
    /// Sealed as true because the Begin methods overridden here return only after the child's call
    /// has finished or the enumerator was disposed.
    /// </summary>
    public sealed override bool IsFullySynchronized
    {
      get
      {
        return true;
      }
    }

    public override IAsyncResult BeginCount( CountParameters parameters,
      AsyncCallback userCallback, object asyncState )
    {
      var result = new AsyncResult( CountCallId, userCallback, asyncState );

      // The child gets no callback or state; the caller's callback and state live only on result,
      // which EndCount later reads.
      var rawResult = base.BeginCount( parameters, null, null );
      // If disposal stops the wait, StartSync is never called and result is returned without a
      // value.
      if( this.Wait( rawResult ) )
      {
        result.StartSync( base.EndCount( rawResult ) );
      }

      return result;
    }

    public override CountResult EndCount( IAsyncResult asyncResult )
    {
      AsyncResultsExtensions.ValidateCallEnd( asyncResult, CountCallId );
      return asyncResult.GetCallResult<CountResult>();
    }

    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters,
      AsyncCallback userCallback, object asyncState )
    {
      var result = new JumpMoveAndFetchAsyncResult( JumpMoveAndFetchCallId,
        userCallback, asyncState, parameters );

      var rawResult = base.BeginJumpMoveAndFetch( parameters, null, null );
      if( this.Wait( rawResult ) )
      {
        result.StartSync( base.EndJumpMoveAndFetch( rawResult ) );
      }

      return result;
    }

    public override JumpMoveAndFetchResult<T> EndJumpMoveAndFetch(
      JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult )
    {
      AsyncResultsExtensions.ValidateCallEnd( jumpMoveAndFetchAsyncResult, JumpMoveAndFetchCallId );
      return jumpMoveAndFetchAsyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
    }

    public override IAsyncResult BeginGroupCount( CountParameters parameters,
      AsyncCallback userCallback, object asyncState )
    {
      var result = new AsyncResult( GroupCountCallId, userCallback, asyncState );

      var rawResult = base.BeginGroupCount( parameters, null, null );
      if( this.Wait( rawResult ) )
      {
        result.StartSync( base.EndGroupCount( rawResult ) );
      }

      return result;
    }

    public override GroupCountResult EndGroupCount( IAsyncResult asyncResult )
    {
      AsyncResultsExtensions.ValidateCallEnd( asyncResult, GroupCountCallId );
      return asyncResult.GetCallResult<GroupCountResult>();
    }

    public override IAsyncResult BeginGetStatValues( StatParameters parameters,
      AsyncCallback userCallback, object asyncState )
    {
      var result = new AsyncResult( GetStatValuesCallId, userCallback, asyncState );

      var rawResult = base.BeginGetStatValues( parameters, null, null );
      if( Wait( rawResult ) )
      {
        result.StartSync( base.EndGetStatValues( rawResult ) );
      }

      return result;
    }

    public override StatResults EndGetStatValues( IAsyncResult asyncResult )
    {
      AsyncResultsExtensions.ValidateCallEnd( asyncResult, GetStatValuesCallId );
      return asyncResult.GetCallResult<StatResults>();
    }

    protected override void Dispose( bool disposing )
    {
      // Set before base disposal so a thread blocked in Wait sees it on its next timeout and
      // returns false.
      m_disposed = true;
      base.Dispose( disposing );
    }

    private bool Wait( IAsyncResult asyncResult )
    {
      var waitHandle = asyncResult.AsyncWaitHandle;

      // WaitOne returns false when the interval passes unsignaled, and only then is the flag
      // rechecked, so a handle that is already signaled yields true even after disposal.
      while( !waitHandle.WaitOne( WaitTimeOut ) )
      {
        if( m_disposed )
          return false;
      }

      return true;
    }

    private bool m_disposed;
    /// <summary>
    /// Static ids, one per call kind and created once per closed generic type; Begin methods stamp
    /// them on results and End methods check them.
    /// </summary>
    private static readonly Guid CountCallId = DataUtils.CreateCallId();
    private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
    private static readonly Guid GroupCountCallId = DataUtils.CreateCallId();
    private static readonly Guid GetStatValuesCallId = DataUtils.CreateCallId();
  }
}
