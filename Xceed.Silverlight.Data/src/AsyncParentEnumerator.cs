/*
 * Base for enumerators that sit on top of a child asynchronous enumerator and by default pass
 * every operation straight through to it. Each Begin method wraps the child's Begin/End pair in a
 * new AsyncResult stamped with an id for that kind of operation. The matching End method checks
 * that id and that the call has completed, then returns the stored call result. The child's
 * DataChanged events are re-raised as this instance's own through the overridable ChildDataChanged
 * until disposal. Explicit disposal unhooks from the child and disposes it as well.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  abstract class AsyncParentEnumerator<T> : AsyncEnumerator<T>
  {
    /// <summary>
    /// There is one id per operation kind, shared by all instances. An End method handed an
    /// IAsyncResult that was begun by a different kind of call fails ValidateCallEnd with an
    /// ArgumentException.
    /// </summary>
    private static readonly Guid CountCallId = DataUtils.CreateCallId();
    private static readonly Guid DataCallId = DataUtils.CreateCallId();
    private static readonly Guid GroupCountCallId = DataUtils.CreateCallId();
    private static readonly Guid StatCallId = DataUtils.CreateCallId();
    private IAsyncEnumerator m_childEnumerator;
    /// <summary>
    /// Set by Dispose; once it is true, child events are dropped and data source change
    /// transformations return nothing.
    /// </summary>
    private bool m_disposed;

    protected AsyncParentEnumerator( IAsyncEnumerator childEnumerator )
    {
      // A null child is allowed here, and the ChildEnumerator setter then accepts one later
      // assignment.
      this.m_childEnumerator = childEnumerator;

      // If no child was provided, some derived class will set the child after construction.

      if( this.m_childEnumerator != null )
        this.m_childEnumerator.DataChanged += this.OnChildDataChanged;
    }

    public override bool IsFullySynchronized
    {
      get { return this.ChildEnumerator.IsFullySynchronized; }
    }


    #region ChildEnumerator Property
    /// <summary>
    /// Reads and writes both take SyncRoot. The setter throws when a child is already present, so a
    /// child can be assigned only if none was given to the constructor; the setter also subscribes
    /// to the new child's DataChanged event.
    /// </summary>
    protected internal IAsyncEnumerator ChildEnumerator
    {
      get
      {
        lock( this.SyncRoot )
        {
          return this.m_childEnumerator;
        }
      }
      set
      {
        lock( this.SyncRoot )
        {
          if( this.m_childEnumerator != null )
            throw new InvalidOperationException( "An attempt was made to set a ChildEnumerator when one has already been provided." );

          if( this.m_childEnumerator != value )
          {
            if( this.m_childEnumerator != null )
              this.m_childEnumerator.DataChanged -= this.OnChildDataChanged;

            this.m_childEnumerator = value;

            if( this.m_childEnumerator != null )
              this.m_childEnumerator.DataChanged += this.OnChildDataChanged;
          }
        }
      }
    }

    /// <summary>
    /// The cast throws InvalidCastException if the child does not enumerate the same T.
    /// </summary>
    protected internal IAsyncEnumerator<T> ChildEnumeratorTyped
    {
      get { return (IAsyncEnumerator<T>)this.ChildEnumerator; }
    }

    #endregion

    public override IAsyncResult BeginCount( CountParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      // The child is read once, so both delegates below talk to the same instance.
      IAsyncEnumerator enumerator = this.ChildEnumerator;

      AsyncResult asyncResult = new AsyncResult( CountCallId, userCallback, asyncState );

      // The first delegate begins the child call with the callback and state supplied by the
      // AsyncResult. The second ends the child call and wraps its CountResult in a
      // DependentCallResult.
      asyncResult.Start(
          ( cb, st ) => enumerator.BeginCount( parameters, cb, st ),
          ( par, iar ) => new DependentCallResult( enumerator.EndCount( iar ) ) );

      return asyncResult;
    }

    public override CountResult EndCount( IAsyncResult asyncResult )
    {
      // Throws ArgumentException if this result was not begun by BeginCount or has not completed
      // yet, so End must follow completion.
      asyncResult.ValidateCallEnd( CountCallId );

      // GetCallResult also throws ArgumentException if the stored result is not a CountResult; a
      // null stored result comes back as null.
      return asyncResult.GetCallResult<CountResult>();
    }

    public override IAsyncResult BeginGroupCount( CountParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      IAsyncEnumerator enumerator = this.ChildEnumerator;

      AsyncResult asyncResult = new AsyncResult( GroupCountCallId, userCallback, asyncState );

      asyncResult.Start(
          ( cb, st ) => enumerator.BeginGroupCount( parameters, cb, st ),
          ( par, iar ) => new DependentCallResult( enumerator.EndGroupCount( iar ) ) );

      return asyncResult;
    }

    public override GroupCountResult EndGroupCount( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( GroupCountCallId );

      return asyncResult.GetCallResult<GroupCountResult>();
    }

    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      IAsyncEnumerator<T> enumerator = this.ChildEnumeratorTyped;

      // Uses the jump-specific result type, which carries the parameters, so the child's typed
      // EndJumpMoveAndFetch can accept it.
      JumpMoveAndFetchAsyncResult asyncResult = new JumpMoveAndFetchAsyncResult( DataCallId, userCallback, asyncState, parameters );

      asyncResult.Start(
          ( cb, st ) => enumerator.BeginJumpMoveAndFetch( parameters, cb, st ),
          ( par, iar ) => new DependentCallResult( enumerator.EndJumpMoveAndFetch( (JumpMoveAndFetchAsyncResult)iar ) ) );

      return asyncResult;
    }

    public override JumpMoveAndFetchResult<T> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult )
    {
      jumpMoveAndFetchAsyncResult.ValidateCallEnd( DataCallId );

      return jumpMoveAndFetchAsyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
    }

    public override IAsyncResult BeginGetStatValues( StatParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      IAsyncEnumerator enumerator = this.ChildEnumerator;

      AsyncResult asyncResult = new AsyncResult( StatCallId, userCallback, asyncState );

      asyncResult.Start(
          ( cb, st ) => enumerator.BeginGetStatValues( parameters, cb, st ),
          ( par, iar ) => new DependentCallResult( enumerator.EndGetStatValues( iar ) ) );

      return asyncResult;
    }

    public override StatResults EndGetStatValues( IAsyncResult asyncResult )
    {
      asyncResult.ValidateCallEnd( StatCallId );

      return asyncResult.GetCallResult<StatResults>();
    }

    /// <summary>
    /// Override point for derived enumerators to inspect or alter child changes. The default
    /// re-raises the same arguments with this instance as the sender.
    /// </summary>
    protected virtual void ChildDataChanged( DataChangedEventArgs e )
    {
      this.RaiseDataChanged( e );
    }

    protected override IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgs( DataSourceContext context, DataSourceChangedEventArgs e )
    {
      lock( this.SyncRoot )
      {
        // After disposal the child has been disposed, so an empty sequence is returned instead of
        // calling it.
        if( this.m_disposed )
          return Enumerable.Empty<DataSourceChangedEventArgs>();

        var childEnumerator = this.ChildEnumerator;

        Debug.Assert(
            childEnumerator != null,
            "Dispose should have been called before ChildEnumerator was set to null.",
            "The regular flow is that childEnumerator is available while the async parent enumerator is. "
           + "If you overrode Dispose(bool) the the pattern is that you dispose before setting it to null." );

        // Delegation happens inside the lock, and the public Dispose also takes SyncRoot, so the
        // child cannot be disposed partway through this call.
        return childEnumerator.TransformDataSourceChangedEventArgs( context, e );
      }
    }

    protected override void Dispose( bool disposing )
    {
      // The child is unhooked and disposed only on explicit disposal. From the finalizer the child
      // may already have been finalized, so only the flag is set.
      if( disposing && this.m_childEnumerator != null )
      {
        this.m_childEnumerator.DataChanged -= this.OnChildDataChanged;
        this.m_childEnumerator.Dispose();
      }

      this.m_disposed = true;

      base.Dispose( disposing );
    }

    private void OnChildDataChanged( object sender, DataChangedEventArgs e )
    {
      // Child events arriving after disposal are ignored, which matters when Dispose(false) left
      // the subscription in place.
      if( this.m_disposed )
        return;

      this.ChildDataChanged( e );
    }
  }
}
