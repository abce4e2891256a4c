/*
 * Base for synchronous enumerators that delegate to a single child enumerator. Setting
 * ChildEnumerator moves the DataChanged subscription from the old child to the new one. The
 * handler re-raises each change from this enumerator, and subclasses override it to inspect or log
 * the change first. Queries go straight to the child, and Dispose detaches from the child and
 * disposes it.
 */
#region Usings...

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

#endregion

namespace Xceed.Silverlight.Data
{
  internal class SyncParentEnumerator<T> : SyncEnumerator<T>
  {
    #region Private members...


    private bool m_disposed;
    private ISyncEnumerator m_childEnumerator;

    #endregion

    #region Constructor...

    protected SyncParentEnumerator( ISyncEnumerator childEnumerator )
    {
      // Assigning through the property rather than the field makes the constructor subscribe to
      // the child's DataChanged.
      this.ChildEnumerator = childEnumerator;
    }

    #endregion

    #region Protected properties...

    internal ISyncEnumerator ChildEnumerator
    {
      get
      {
        return this.m_childEnumerator;
      }
      set
      {
        // Assigning the same child again does nothing, so the handler is never attached twice;
        // assigning null detaches without attaching.
        if( this.m_childEnumerator != value )
        {
          if( this.m_childEnumerator != null )
          {
            this.m_childEnumerator.DataChanged -= this.ChildDataChanged;
          }

          this.m_childEnumerator = value;

          if( this.m_childEnumerator != null )
          {
            this.m_childEnumerator.DataChanged += this.ChildDataChanged;
          }
        }
      }
    }

    #endregion Protected properties...

    internal ISyncEnumerator<T> ChildEnumeratorTyped
    {
      // Throws InvalidCastException if the child does not implement ISyncEnumerator<T>.
      get { return (ISyncEnumerator<T>)this.m_childEnumerator; }
    }

    #region Protected methods...

    protected virtual void ChildDataChanged( object sender, DataChangedEventArgs args )
    {
      this.RaiseDataChanged( args );
    }

    protected override void Dispose( bool disposing )
    {
      // Disposal happens once. The child is detached before it is disposed, so it cannot raise
      // DataChanged into this enumerator during its own disposal. base.Dispose runs in the finally
      // block even if the child's Dispose throws.
      if( !this.m_disposed )
      {
        try
        {
          if( disposing )
          {
            if( this.m_childEnumerator != null )
            {
              this.m_childEnumerator.DataChanged -= this.ChildDataChanged;
            }

            if( this.m_childEnumerator != null )
              this.m_childEnumerator.Dispose();
          }
          m_disposed = true;

        }
        finally
        {
          base.Dispose( disposing );
        }
      }
    }

    #endregion Protected methods...

    #region Public methods...


    #region ISynEnumerator implementation...

    public override bool JumpMoveAndFetch( JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out ICollection<T> fetchedItems, out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
    {
      return this.ChildEnumeratorTyped.JumpMoveAndFetch( parameters, out actualMoveCount, out fetchedItems, out endPosition, out endPositionOffset, out totalCount );
    }

    public override GroupCountResult GroupCount( CountParameters parameters )
    {
      return this.ChildEnumerator.GroupCount( parameters );
    }

    public override CountResult Count( Xceed.Silverlight.Data.CountParameters parameters )
    {
      return this.ChildEnumerator.Count( parameters );
    }

    public override StatResults GetStatValues( Xceed.Silverlight.Data.StatParameters parameters )
    {
      return this.ChildEnumerator.GetStatValues( parameters );
    }

    public override bool JumpMoveAndFetch( JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out ICollection fetchedItems, out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
    {
      // The untyped overload casts the typed child back to ISyncEnumerator to call its non-generic
      // JumpMoveAndFetch.
      return ( (ISyncEnumerator)ChildEnumeratorTyped ).JumpMoveAndFetch( parameters, out actualMoveCount, out fetchedItems, out endPosition, out endPositionOffset, out totalCount );
    }

    #endregion

    #endregion Public methods...
  }
}
