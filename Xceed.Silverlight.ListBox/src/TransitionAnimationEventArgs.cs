/*
 * Event arguments carrying one arbitrary state object, supplied at construction.
 */
using System;

namespace Xceed.Silverlight.ListBox
{
  internal class TransitionAnimationEventArgs : EventArgs
  {
    internal TransitionAnimationEventArgs( object state )
    {
      this.State = state;
    }

    internal object State
    {
      get;
      set;
    }
  }
}
