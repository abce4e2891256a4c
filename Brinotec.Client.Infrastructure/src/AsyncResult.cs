/*
 * Carries an operation's single outcome, either a result or an exception. SetAsCompleted records
 * that outcome, signals the wait handle and then calls the callback. EndInvoke blocks on the
 * handle until then. A second completion attempt throws, so the stored outcome never changes once
 * waiters can read it.
 */
using System;
using System.Threading;

namespace Brinotec.Client.Infrastructure
{
    /// <summary>
    /// The IAsyncResult of an operation that ends with a TResult or an exception: set once by
    /// SetAsCompleted, which then calls the callback; EndInvoke waits for it and returns the result
    /// or throws the exception.
    /// </summary>
    public class AsyncResult<TResult> : IAsyncResult
    {
        private readonly AsyncCallback callback;
        /// <summary>
        /// Starts unsignalled and is set once, so every later wait returns at once.
        /// </summary>
        private readonly ManualResetEvent completed = new ManualResetEvent(false);
        /// <summary>
        /// An int rather than a bool, because Interlocked.Exchange needs one; 0 means pending and 1
        /// means done.
        /// </summary>
        private int isCompleted;
        private TResult result;
        private Exception exception;

        public AsyncResult(AsyncCallback callback, object state)
        {
            this.callback = callback;
            AsyncState = state;
        }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get { return completed; }
        }

        public bool CompletedSynchronously { get; private set; }

        public bool IsCompleted
        {
            get { return isCompleted != 0; }
        }

        public void SetAsCompleted(TResult result, bool completedSynchronously)
        {
            this.result = result;
            Complete(completedSynchronously);
        }

        public void SetAsCompleted(Exception exception, bool completedSynchronously)
        {
            this.exception = exception;
            Complete(completedSynchronously);
        }

        public TResult EndInvoke()
        {
            // Blocks until Complete has set the event; after that, result or exception is already
            // stored.
            completed.WaitOne();
            if (exception != null)
            {
                throw exception;
            }

            return result;
        }

        private void Complete(bool completedSynchronously)
        {
            // Only the first caller sees 0 here; a concurrent or later call gets 1 and throws
            // before it can overwrite the outcome.
            if (Interlocked.Exchange(ref isCompleted, 1) != 0)
            {
                throw new InvalidOperationException("The result can be set only once.");
            }

            CompletedSynchronously = completedSynchronously;
            // The event is set before the callback runs, so a callback that calls EndInvoke does
            // not block.
            completed.Set();
            if (callback != null)
            {
                callback(this);
            }
        }
    }
}
