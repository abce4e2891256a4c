/*
 * Common base for data enumerators, supplying a private lock object, a DataChanged event with
 * helpers that build and raise each kind of change, and the dispose pattern. Every raise helper
 * returns without raising once the instance is disposed. Explicit disposal also drops all event
 * subscribers. Transformation of data source changes is left to derived classes through an
 * abstract method, reached via the explicit IDataEnumerator implementation.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
  abstract class DataEnumeratorBase : IDataEnumerator
  {
    /// <summary>
    /// A private object, not this, exposed to derived classes through SyncRoot so they share one
    /// lock with Dispose.
    /// </summary>
    private readonly object m_syncRoot = new object();
    private bool m_disposed;

    protected object SyncRoot
    {
      get { return this.m_syncRoot; }
    }

    public event EventHandler<DataChangedEventArgs> DataChanged;

    protected void RaiseDataReplaced( object oldItem, object newItem )
    {
      if( this.m_disposed )
        return;

      // The handler is copied to a local so an unsubscribe on another thread between the null
      // check and the call cannot make it null.
      EventHandler<DataChangedEventArgs> handler = this.DataChanged;

      if( handler != null )
      {
        DataChangedEventArgs e = new DataChangedEventArgs( DataChangedAction.Replace, newItem, oldItem );
        handler( this, e );
      }
    }

    protected void RaiseDataAdd( object newItem )
    {
      if( this.m_disposed )
        return;

      EventHandler<DataChangedEventArgs> handler = this.DataChanged;

      if( handler != null )
      {
        DataChangedEventArgs e = new DataChangedEventArgs( DataChangedAction.Add, newItem );
        handler( this, e );
      }
    }

    protected void RaiseDataRemoved( object oldItem, SourcePosition removePosition, SourcePosition newCurrentPosition )
    {
      if( this.m_disposed )
        return;

      EventHandler<DataChangedEventArgs> handler = this.DataChanged;

      if( handler != null )
      {
        // Remove events carry both the position the item was removed from and the position that
        // becomes current afterwards.
        DataChangedEventArgs e = new DataChangedEventArgs( DataChangedAction.Remove, oldItem, removePosition, newCurrentPosition );
        handler( this, e );
      }
    }

    protected void RaiseDataReset()
    {
      if( this.m_disposed )
        return;

      EventHandler<DataChangedEventArgs> handler = this.DataChanged;

      if( handler != null )
      {
        DataChangedEventArgs e = new DataChangedEventArgs( DataChangedAction.Reset );
        handler( this, e );
      }
    }

    protected void RaiseDataItemChanged( ItemChangedInfo itemChangedInfo )
    {
      if( this.m_disposed )
        return;

      EventHandler<DataChangedEventArgs> handler = this.DataChanged;

      if( handler != null )
      {
        DataChangedEventArgs e = new DataChangedEventArgs( itemChangedInfo );
        handler( this, e );
      }
    }

    protected void RaiseDataChanged( DataChangedEventArgs e )
    {
      if( this.m_disposed )
        return;

      // A null argument is ignored rather than raised.
      if( e != null )
      {
        EventHandler<DataChangedEventArgs> handler = this.DataChanged;

        if( handler != null )
          handler( this, e );
      }
    }

    IEnumerable<DataSourceChangedEventArgs> IDataEnumerator.TransformDataSourceChangedEventArgs( DataSourceContext context, DataSourceChangedEventArgs e )
    {
      return this.TransformDataSourceChangedEventArgs( context, e );
    }

    protected abstract IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgs( DataSourceContext context, DataSourceChangedEventArgs e );

    protected void CheckMoveAndFetchParameters( long expectedMoveCount, int expectedFetchCount )
    {
      // Rejects a call that would neither move nor fetch; either count on its own may be zero.
      if( expectedMoveCount == 0 && expectedFetchCount == 0 )
        throw new InvalidOperationException( "expectedMoveCount and expectedFetchCount must be non-zero" );
    }

    #region IDisposable Members

    public void Dispose()
    {
      // Runs under the same lock that derived classes use for child access and event
      // transformation. SuppressFinalize keeps the finalizer from running Dispose(false)
      // afterwards.
      lock( this.SyncRoot )
      {
        this.Dispose( true );
        GC.SuppressFinalize( this );
      }
    }

    protected virtual void Dispose( bool disposing )
    {
      if( disposing )
      {
        // Clearing the event releases this instance's references to its subscribers.
        this.DataChanged = null;
      }

      this.m_disposed = true;
    }

    /// <summary>
    /// Only marks the instance disposed, because Dispose(false) touches no other references.
    /// </summary>
    ~DataEnumeratorBase()
    {
      // There is no unmanaged resources in here so we don't need to worry about
      // doing protection against reentrancy, but at least within each enumeration process.
      lock( this.SyncRoot )
      {
        this.Dispose( false );
      }
    }
    #endregion
  }
}
