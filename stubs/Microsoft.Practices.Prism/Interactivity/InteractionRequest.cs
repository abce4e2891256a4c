// Stand-in for Prism 4's interaction requests: a view model raises a Notification or Confirmation; the view's trigger
// action shows it and calls back when the user is done.
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// What a view model asks the view to show.
    /// </summary>
    public class Notification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    /// <summary>
    /// A notification the user answers; Confirmed holds the answer when the callback runs.
    /// </summary>
    public class Confirmation : Notification
    {
        public bool Confirmed { get; set; }
    }

    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(Notification context, Action callback)
        {
            this.Context = context;
            this.Callback = callback;
        }

        public Notification Context { get; private set; }

        /// <summary>
        /// Called by the view when the interaction is over.
        /// </summary>
        public Action Callback { get; private set; }
    }

    /// <summary>
    /// Raise hands the context to whoever handles Raised (the view's trigger); the callback runs when that handler calls
    /// back, and not at all while nothing handles the request.
    /// </summary>
    public class InteractionRequest<T> : IInteractionRequest where T : Notification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            this.Raise(context, c => { });
        }

        public void Raise(T context, Action<T> callback)
        {
            var handler = this.Raised;
            if (handler != null)
            {
                handler(this, new InteractionRequestedEventArgs(context, () => callback(context)));
            }
        }
    }
}
