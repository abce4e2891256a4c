/*
 * Base for asynchronous enumerators that fetch the next range of data one call at a time.
 * BeginGetNext first checks that the object is not disposed and that no fetch is running. If
 * HasMore is false, it completes synchronously with a default GetNextResult. Otherwise it sets
 * IsGettingNext and starts the subclass's BeginGetNextCore, wrapping EndGetNextCore's value as the
 * call result. When the flag is cleared on completion, GetNextCompleted is raised before the
 * caller's callback runs.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Threading;


namespace Xceed.Silverlight.Data
{
  internal abstract class DataRangeEnumeratorBase : IDataRangeEnumerator
  {
    /// <summary>
    /// Shared id stamped on every result created by BeginGetNext, so EndGetNext can check that it
    /// was handed one of them.
    /// </summary>
    private static readonly Guid GetNextCallId = DataUtils.CreateCallId();

    private bool m_isGettingNext;
    private EventHandler m_getNextCompleted;
    private bool m_disposed;

    protected DataRangeEnumeratorBase()
    {
    }

    #region Properties

    public bool IsGettingNext
    {
      get
      {
        return this.m_isGettingNext;
      }
      private set
      {
        // Raises GetNextCompleted only on a true-to-false change, so clearing an already clear
        // flag raises nothing.
        if (value != this.m_isGettingNext)
        {
          this.m_isGettingNext = value;
          if (!value)
          {
            this.OnGetNextCompleted( EventArgs.Empty );
          }
        }
      }
    }

    /// <summary>
    /// Subclasses can override this to add their own end-of-data test; this base only reports more
    /// data while not disposed.
    /// </summary>
    protected virtual bool HasMore
    {
      get
      {
        return !this.m_disposed;
      }
    }

    #endregion

    #region IDataRangeEnumerator Members

    public event EventHandler GetNextCompleted
    {
      add
      {
        EventHandler initial, updated;
        // Lock-free add: retries Combine until no other thread has replaced the delegate between
        // the read and the swap.
        do
        {
          initial = this.m_getNextCompleted;
          updated = ( EventHandler )Delegate.Combine( initial, value );
        }
        while( Interlocked.CompareExchange( ref this.m_getNextCompleted, updated, initial ) != initial );
      }
      remove
      {
        EventHandler initial, updated;
        // Same compare-and-swap loop as add, using Remove.
        do
        {
          initial = this.m_getNextCompleted;
          updated = ( EventHandler )Delegate.Remove( initial, value );
        }
        while( Interlocked.CompareExchange( ref this.m_getNextCompleted, updated, initial ) != initial );
      }
    }

    private void OnGetNextCompleted( EventArgs e )
    {
      if (this.m_getNextCompleted != null)
      {
        this.m_getNextCompleted( this, e );
      }
    }

    public IAsyncResult BeginGetNext( AsyncCallback callback, object state )
    {
      this.CheckState();

      AsyncResult result;

      if( !this.HasMore )
      {
        result = new AsyncResult( DataRangeEnumeratorBase.GetNextCallId, callback, state );
        // No more data: completes synchronously with a default result without touching
        // IsGettingNext, so no GetNextCompleted is raised.
        result.StartSync( new GetNextResult() );
      }
      else
      {
        // Wraps the caller's callback so the busy flag is cleared, and GetNextCompleted raised,
        // before the caller sees completion.
        var completedAsyncCallback = ( AsyncCallback )(
          ( IAsyncResult ar ) =>
          {
            this.IsGettingNext = false;

            if (callback != null)
            {
              callback(ar);
            }
          }
        );

        result = new AsyncResult( DataRangeEnumeratorBase.GetNextCallId, completedAsyncCallback, state );
        try
        {
          // Set before Start so a core call that completes synchronously clears it again. If Start
          // throws, the catch resets the flag so the enumerator is not left marked busy.
          this.IsGettingNext = true;
          result.Start( this.BeginGetNextCore, ( AsyncResult par, IAsyncResult iar ) => new DependentCallResult( this.EndGetNextCore( iar ) ) );
        }
        catch (Exception)
        {
          this.IsGettingNext = false;
          throw;
        }
      }

      return result;
    }

    protected abstract IAsyncResult BeginGetNextCore( AsyncCallback callback, object state );

    public GetNextResult EndGetNext( IAsyncResult asyncResult )
    {
      // Checks the result against GetNextCallId before reading the GetNextResult it carries.
      AsyncResultsExtensions.ValidateCallEnd( asyncResult, DataRangeEnumeratorBase.GetNextCallId );
      return asyncResult.GetCallResult<GetNextResult>();
    }

    protected abstract GetNextResult EndGetNextCore( IAsyncResult asyncResult );

    #endregion

    #region State checks

    /// <summary>
    /// Disposal is checked first, so a disposed enumerator throws ObjectDisposedException even
    /// while a fetch is still flagged.
    /// </summary>
    protected void CheckState()
    {
      this.CheckDisposed();
      this.CheckGetNext();
    }

    private void CheckDisposed()
    {
      if (this.m_disposed)
      {
        throw new ObjectDisposedException( "The current enumerator has been disposed." );
      }
    }

    private void CheckGetNext()
    {
      if (this.m_isGettingNext)
      {
        throw new InvalidOperationException( "The enumerator is currently moving next." );
      }
    }

    #endregion

    public abstract void Reset();

    #region IDisposable Members

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Releases the unmanaged resources and disposes of the managed resources used by the DataRangeEnumeratorBase.
    /// </summary>
    /// <param name="disposing">indicates wether we are disposing.</param>
    protected virtual void Dispose( bool disposing )
    {
      // Drops all subscribers so no GetNextCompleted fires after disposal; this runs alike from
      // Dispose and the finalizer.
      this.m_getNextCompleted = null;
      this.m_disposed = true;
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="DataRangeEnumeratorBase"/> class.
    /// </summary>
    ~DataRangeEnumeratorBase()
    {
      this.Dispose( false );
    }

    #endregion
  }
}
