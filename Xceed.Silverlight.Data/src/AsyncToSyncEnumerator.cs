/*
 * Wraps an async enumerator that reports itself fully synchronized and presents it as a
 * synchronous one. Each query (count, group count, statistics, jump-move-and-fetch) is forwarded
 * to the child's matching Sync method and its result returned unchanged. The child's DataChanged
 * events are re-raised as this enumerator's own. The wrapper owns the child, so disposing it
 * unhooks the handler and disposes the child too.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
  internal class AsyncToSyncEnumerator<T> : SyncEnumerator<T>
  {
    private IAsyncEnumerator<T> m_child;

    public AsyncToSyncEnumerator( IAsyncEnumerator<T> unsynchronizedChild )
    {
      if( unsynchronizedChild == null )
        throw new ArgumentNullException( "unsynchronizedChild" );

      // Children that are not fully synchronized are rejected here, so every Sync call below goes
      // to one that passed this check.
      if( !unsynchronizedChild.IsFullySynchronized )
        throw new ArgumentException( "The specified enumerator is not fully synchronized.", "unsynchronizedChild" );

      m_child = unsynchronizedChild;
      // Paired with the removal in Dispose; until then the child holds a reference to this wrapper
      // through the handler.
      m_child.DataChanged += this.ChildDataChanged;
    }

    internal IAsyncEnumerator<T> ChildEnumerator
    {
      get
      {
        return m_child;
      }
    }

    public override CountResult Count( CountParameters parameters )
    {
      return m_child.SyncCount( parameters );
    }

    public override GroupCountResult GroupCount( CountParameters parameters )
    {
      return m_child.SyncGroupCount( parameters );
    }

    public override StatResults GetStatValues( StatParameters parameters )
    {
      return m_child.SyncGetStatValues( parameters );
    }

    public override bool JumpMoveAndFetch( JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out ICollection<T> fetchedItems, out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
    {
      return m_child.SyncJumpMoveAndFetch( parameters, out actualMoveCount, out fetchedItems, out endPosition, out endPositionOffset, out totalCount );
    }


    /// <summary>
    /// Subclasses may override this to treat child changes differently; by default the args are
    /// passed on unchanged.
    /// </summary>
    virtual protected void ChildDataChanged( object sender, DataChangedEventArgs args )
    {
      this.RaiseDataChanged( args );
    }

    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );

      if( disposing )
      {
        // The handler is detached before the child is disposed, so the child's disposal cannot
        // raise events back into this wrapper.
        m_child.DataChanged -= this.ChildDataChanged;
        m_child.Dispose();
      }
    }
  }
}
