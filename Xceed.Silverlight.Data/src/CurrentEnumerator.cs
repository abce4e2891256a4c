/*
 * Keeps a current position over a child asynchronous enumerator so that each move-and-fetch
 * continues from where the previous one ended. BeginMoveAndFetch turns a relative request into a
 * jump from m_currentPosition, and EndMoveAndFetch stores the end position the child reports. A
 * reset only returns the position to before-first. Data changes reported to ChildDataChanged are
 * checked first, so the stored position follows a replaced or removed current item before the
 * change is passed on. Each BeginMoveAndFetch must be ended before the next one starts, or the
 * next one begins from the stale position.
 */
#region Usings...

using System;
using System.Collections.Generic;
using System.Resources;

#endregion

namespace Xceed.Silverlight.Data
{
  #region Internal classes...

  internal class CurrentEnumerator<T> : AsyncParentEnumerator<T>
  {
    #region Private members...

    /// <summary>
    /// Identifies reset calls, so EndReset can check that the result it receives was produced by
    /// BeginReset.
    /// </summary>
    private static readonly Guid ResetCallId = DataUtils.CreateCallId();
    /// <summary>
    /// Position the next BeginMoveAndFetch starts from; only EndMoveAndFetch, EndReset and
    /// ChildDataChanged write it.
    /// </summary>
    private SourcePosition m_currentPosition = SourcePosition.BeforeFirst;

    #endregion

    #region Constructor...

    public CurrentEnumerator( IAsyncEnumerator<T> childEnumerator )
      : base( childEnumerator )
    {
    }

    #endregion

    #region Public properties...
    public IAsyncEnumerator<T> CurrentEnumeratorChild
    {
      get { return this.ChildEnumeratorTyped; }
    }
    #endregion

    #region Public methods...

    public IMoveAndFetchAsyncResult BeginMoveAndFetch( int expectedMoveCount, int expectedFetchCount,
                                                       AsyncCallback userCallback, object asyncState )
    {
      return this.BeginJumpMoveAndFetch( new JumpMoveAndFetchParameters( this.m_currentPosition, expectedMoveCount,
                                                                         expectedFetchCount ),
                                         userCallback, asyncState );
    }

    public MoveAndFetchResult<T> EndMoveAndFetch( IMoveAndFetchAsyncResult moveAndFetchAsyncResult )
    {
      JumpMoveAndFetchResult<T> jumpResult = this.EndJumpMoveAndFetch( (JumpMoveAndFetchAsyncResult)moveAndFetchAsyncResult );
      // Updating here rather than in Begin means the position advances only once the child's
      // result is known.
      this.m_currentPosition = jumpResult.EndPositionObject;

      return new MoveAndFetchResult<T>( jumpResult.ActualMoveCount, jumpResult.FetchedItems,
          jumpResult.ApproximateMove, jumpResult.ExpectedMoveCount, jumpResult.ExpectedFetchCount,
          jumpResult.Result, jumpResult.EndPositionOffset, jumpResult.TotalCount );
    }

    public IAsyncResult BeginReset( AsyncCallback userCallback, object asyncState )
    {
      // Reset does no child work: the call starts with a ResetResult already supplied, and the
      // position is cleared only in EndReset.
      AsyncResult asyncResult = new AsyncResult( CurrentEnumerator<T>.ResetCallId,
                                                 userCallback, asyncState );
      asyncResult.StartSync( new ResetResult() );
      return asyncResult;
    }

    public ResetResult EndReset( System.IAsyncResult resetAsyncResult )
    {
      resetAsyncResult.ValidateCallEnd( CurrentEnumerator<T>.ResetCallId );
      this.m_currentPosition = SourcePosition.BeforeFirst;

      return resetAsyncResult.GetCallResult<ResetResult>();
    }

    protected override void ChildDataChanged( DataChangedEventArgs args )
    {
      if( args.Action == DataChangedAction.Replace )
      {
        // A replaced current item is followed by pointing at the new item, so later fetches still
        // start from the same spot.
        if( m_currentPosition is ItemPosition &&
            object.Equals( args.OldItem, ( (ItemPosition)m_currentPosition ).Item ) )
        {
          m_currentPosition = new ItemPosition( args.NewItem );
        }
      }
      else if( args.Action == DataChangedAction.Remove )
      {
        object oldItem = args.OldItem;
        SourcePosition exactSourcePosition = null;

        if( m_currentPosition is ItemPosition )
        {
          object currentItem = ( (ItemPosition)m_currentPosition ).Item;

          // When the current item is removed and the child reports where it was, the current
          // position moves there, e.g. current ItemPosition(A) with A removed at P becomes P; with
          // a null RemovePosition the position keeps naming the removed item.
          if( object.Equals( currentItem, oldItem ) &&
              args.RemovePosition != null )
          {
            m_currentPosition = args.RemovePosition;
            exactSourcePosition = m_currentPosition;
          }
        }

        // The args are rebuilt to carry the position this enumerator moved to, so listeners
        // receive it along with the removal.
        if( exactSourcePosition != null )
        {
          args = new DataChangedEventArgs( DataChangedAction.Remove,
                                           args.OldItem,
                                           args.RemovePosition, exactSourcePosition );
        }
      }

      base.ChildDataChanged( args );
    }

    #endregion
  }

  #endregion
}
