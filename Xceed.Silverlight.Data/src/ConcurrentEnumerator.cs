/*
 * Runs the wrapped enumerator's count, group-count, statistics and jump-move-and-fetch requests on
 * thread-pool threads and brings their completion back onto a given SynchronizationContext. Each
 * Begin method wraps the base Begin/End pair in a private TaskAsyncResult. Execute queues the base
 * Begin call, and ExecuteCallback calls the base End when that finishes and stores the result or
 * the exception. Complete then signals waiters and posts the user callback to the context. The
 * matching End method reads Result, which blocks until completion and rethrows a stored error, and
 * then disposes the wrapper; child data-change notifications are sent synchronously through the
 * same context until disposal.
 */
using System;
using System.Threading;

namespace Xceed.Silverlight.Data
{
  internal class ConcurrentEnumerator : AsyncParentEnumerator<DataPath>
  {
    /// <summary>
    /// Tags jump-move-and-fetch results started here, so EndJumpMoveAndFetch can reject results
    /// that were not.
    /// </summary>
    private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
    /// <summary>
    /// Receives posted completion callbacks and sent data-change notifications; Dispose sets it to
    /// null.
    /// </summary>
    private SynchronizationContext m_synchronizationContext;
    private bool m_disposed;

    internal ConcurrentEnumerator( SynchronizationContext synchronizationContext, IAsyncEnumerator childEnumerator )
      : base( childEnumerator )
    {
      if( synchronizationContext == null )
        throw new ArgumentNullException( "synchronizationContext" );

      m_synchronizationContext = synchronizationContext;
    }

    /// <summary>
    /// Always false, and sealed so derived enumerators cannot report otherwise.
    /// </summary>
    public sealed override bool IsFullySynchronized
    {
      get
      {
        return false;
      }
    }

    public override IAsyncResult BeginCount( CountParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      // The TaskAsyncResult returned here is the only type EndCount accepts; its cast throws
      // InvalidCastException for any other IAsyncResult.
      var paramAsyncResult = new TaskAsyncResult<CountParameters, IAsyncResult, CountResult>(
        m_synchronizationContext,
        base.BeginCount,
        base.EndCount,
        userCallback,
        asyncState );

      paramAsyncResult.Execute( parameters );
      return paramAsyncResult;
    }

    public override CountResult EndCount( IAsyncResult asyncResult )
    {
      var paramAsyncResult = (TaskAsyncResult<CountParameters, IAsyncResult, CountResult>)asyncResult;

      // Blocks until the pool work finishes and rethrows its exception, if any, in which case
      // Dispose below is not reached.
      CountResult result = paramAsyncResult.Result;

      paramAsyncResult.Dispose();

      return result;
    }

    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      // The outer result carries the user callback and state; the two delegates given to Start
      // launch the threaded work and convert its outcome.
      var jumpMoveAndFetchAsyncResult = new JumpMoveAndFetchAsyncResult( JumpMoveAndFetchCallId, userCallback, asyncState, parameters );

      // Method groups taken on base bind to the base implementations, so the lambdas below never
      // re-enter this override.
      Func<JumpMoveAndFetchParameters, AsyncCallback, object, IAsyncResult> begin = base.BeginJumpMoveAndFetch;
      Func<JumpMoveAndFetchAsyncResult, JumpMoveAndFetchResult<DataPath>> end = base.EndJumpMoveAndFetch;

      jumpMoveAndFetchAsyncResult.Start(
        ( cb, st ) =>
        {
          // cb and st come from the outer result, so completing this wrapper is what completes the
          // outer one.
          var paramAsyncResult = new TaskAsyncResult
            <JumpMoveAndFetchParameters, JumpMoveAndFetchAsyncResult, JumpMoveAndFetchResult<DataPath>>
              ( m_synchronizationContext, begin, end, cb, st );

          paramAsyncResult.Execute( parameters );
          return paramAsyncResult;
        },
        ( par, iar ) =>
        {
          var paramAsyncResult = (TaskAsyncResult
            <JumpMoveAndFetchParameters, JumpMoveAndFetchAsyncResult, JumpMoveAndFetchResult<DataPath>>)iar;

          var result = paramAsyncResult.Result;
          paramAsyncResult.Dispose();

          return new DependentCallResult( result );
        } );

      return jumpMoveAndFetchAsyncResult;
    }

    public override JumpMoveAndFetchResult<DataPath> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult )
    {
      // Throws for a result that BeginJumpMoveAndFetch here did not create.
      jumpMoveAndFetchAsyncResult.ValidateCallEnd( JumpMoveAndFetchCallId );
      return jumpMoveAndFetchAsyncResult.GetCallResult<JumpMoveAndFetchResult<DataPath>>();
    }

    public override IAsyncResult BeginGroupCount( CountParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      // Same threaded pattern as BeginCount, with GroupCountResult as the result type.
      var paramAsyncResult = new TaskAsyncResult<CountParameters, IAsyncResult, GroupCountResult>(
        m_synchronizationContext,
        base.BeginGroupCount,
        base.EndGroupCount,
        userCallback,
        asyncState );

      paramAsyncResult.Execute( parameters );
      return paramAsyncResult;
    }

    public override GroupCountResult EndGroupCount( IAsyncResult asyncResult )
    {
      var paramAsyncResult = (TaskAsyncResult<CountParameters, IAsyncResult, GroupCountResult>)asyncResult;

      GroupCountResult result = paramAsyncResult.Result;

      paramAsyncResult.Dispose();

      return result;
    }

    public override IAsyncResult BeginGetStatValues( StatParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      var paramAsyncResult = new TaskAsyncResult<StatParameters, IAsyncResult, StatResults>(
        m_synchronizationContext,
        base.BeginGetStatValues,
        base.EndGetStatValues,
        userCallback,
        asyncState );

      paramAsyncResult.Execute( parameters );
      return paramAsyncResult;
    }

    public override StatResults EndGetStatValues( IAsyncResult asyncResult )
    {
      var paramAsyncResult = (TaskAsyncResult<StatParameters, IAsyncResult, StatResults>)asyncResult;

      StatResults result = paramAsyncResult.Result;

      paramAsyncResult.Dispose();

      return result;
    }

    protected override void ChildDataChanged( DataChangedEventArgs args )
    {
      // Notifications after Dispose are dropped, which also keeps the nulled context from being
      // used.
      if( m_disposed )
        return;

      SendOrPostCallback callback = st =>
        {
          this.BaseChildDataChanged( (DataChangedEventArgs)st );
        };

      // Send blocks the notifying thread until the base handler has run on the context.
      m_synchronizationContext.Send( callback, args );
    }

    protected override void Dispose( bool disposing )
    {
      m_disposed = true;
      m_synchronizationContext = null;
      base.Dispose( disposing );
    }

    /// <summary>
    /// Lets the marshalled callback reach the base handler rather than this override.
    /// </summary>
    private void BaseChildDataChanged( DataChangedEventArgs args )
    {
      base.ChildDataChanged( args );
    }

    /// <summary>
    /// Async result whose Begin call runs on a thread-pool thread and whose user callback is posted
    /// to a SynchronizationContext; disposing it releases its lazily created wait handle.
    /// </summary>
    private class TaskAsyncResult<TParameters, TAsyncResult, TResult> : IAsyncResult, IDisposable
    {
      private readonly SynchronizationContext m_synchronizationContext;
      private readonly AsyncCallback m_callback;
      private readonly object m_asyncState;
      private readonly Func<TParameters, AsyncCallback, object, IAsyncResult> m_beginMethod;
      private readonly Func<TAsyncResult, TResult> m_endMethod;
      private bool m_completedSynchronously = true;

      private bool m_isCompleted;
      /// <summary>
      /// Null until AsyncWaitHandle is first read.
      /// </summary>
      private ManualResetEvent m_waitHandle;
      private readonly object m_waitHandleLock = new object();
      private TResult m_result;
      private Exception m_error;

      internal TaskAsyncResult(
        SynchronizationContext synchronizationContext,
        Func<TParameters, AsyncCallback, object, IAsyncResult> beginMethod,
        Func<TAsyncResult, TResult> endMethod,
        AsyncCallback callback,
        object asyncState )
      {
        if( synchronizationContext == null )
          throw new ArgumentNullException( "synchronizationContext" );

        if( beginMethod == null )
          throw new ArgumentNullException( "beginMethod" );

        if( endMethod == null )
          throw new ArgumentNullException( "endMethod" );

        m_synchronizationContext = synchronizationContext;

        m_beginMethod = beginMethod;
        m_endMethod = endMethod;

        m_callback = callback;
        m_asyncState = asyncState;
      }

      public object AsyncState
      {
        get
        {
          return m_asyncState;
        }
      }

      public WaitHandle AsyncWaitHandle
      {
        get
        {
          // Shares the lock with Complete, so a handle created during completion either starts
          // signalled or is set there, and no waiter misses completion.
          lock( m_waitHandleLock )
          {
            if( m_waitHandle == null )
            {
              m_waitHandle = new ManualResetEvent( m_isCompleted );
            }
          }

          return m_waitHandle;
        }
      }

      public bool IsCompleted
      {
        get
        {
          return m_isCompleted;
        }
      }

      public bool CompletedSynchronously
      {
        get
        {
          return m_completedSynchronously;
        }
      }

      internal TResult Result
      {
        get
        {
          if( !m_isCompleted )
          {
            this.AsyncWaitHandle.WaitOne();
          }

          if( m_error != null )
          {
            // throw m_error resets the stored exception's stack trace to this point.
            throw m_error;
          }

          return m_result;
        }
      }

      /// <summary>
      /// Same wait as Result, but it hands back the exception instead of throwing it; it is null
      /// after success.
      /// </summary>
      internal Exception Error
      {
        get
        {
          if( !m_isCompleted )
          {
            this.AsyncWaitHandle.WaitOne();
          }

          return m_error;
        }
      }

      public void Dispose()
      {
        if( m_waitHandle != null )
        {
          m_waitHandle.Dispose();
        }
      }

      internal void Execute( TParameters parameter )
      {
        // The work item gets this wrapper as its state and passes it on to the Begin method, so
        // ExecuteCallback can recover it from AsyncState.
        WaitCallback callback = st =>
          {
            m_beginMethod( parameter, this.ExecuteCallback, st );
          };

        ThreadPool.QueueUserWorkItem( callback, this );
        // True here only if the pool work has already completed by the time this line reads it.
        m_completedSynchronously = this.IsCompleted;
      }

      private void ExecuteCallback( IAsyncResult asyncResult )
      {
        var ar = (TaskAsyncResult<TParameters, TAsyncResult, TResult>)asyncResult.AsyncState;

        TResult result;
        Exception error;

        try
        {
          // A failed cast to TAsyncResult is caught and stored like any other exception from the
          // End delegate.
          result = m_endMethod( (TAsyncResult)asyncResult );
          error = null;
        }
        catch( Exception ex )
        {
          result = default( TResult );
          error = ex;
        }

        if( error != null )
        {
          ar.SetError( error );
        }
        else
        {
          ar.SetResult( result );
        }
      }

      private void SetResult( TResult result )
      {
        // A second completion throws, so each wrapper completes at most once.
        if( m_isCompleted )
          throw new InvalidOperationException();

        m_result = result;

        this.Complete();
      }

      private void SetError( Exception error )
      {
        if( error == null )
          throw new ArgumentNullException( "error" );

        if( m_isCompleted )
          throw new InvalidOperationException();

        m_error = error;

        this.Complete();
      }

      /// <summary>
      /// Marks completion and wakes waiters under the handle lock, then posts the user callback, if
      /// any, with this wrapper as its argument.
      /// </summary>
      private void Complete()
      {
        SendOrPostCallback callback = null;

        if( m_callback != null )
        {
          m_completedSynchronously = false;
        }

        lock( m_waitHandleLock )
        {
          m_isCompleted = true;

          if( m_waitHandle != null )
          {
            m_waitHandle.Set();
          }
        }
        if( m_callback != null )
        {
          if( callback == null )
          {
            callback = st =>
            {
              m_callback( (IAsyncResult)st );
            };
          }

          SendOrPostCallback cb = callback;
          // Post does not wait, so the user callback runs later on the context and not on the pool
          // thread.
          m_synchronizationContext.Post( cb, this );
        }
      }
    }
  }
}
