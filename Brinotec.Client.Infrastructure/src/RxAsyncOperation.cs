namespace Brinotec.Client.Infrastructure
{
    using System;

    /// <summary>
    /// An operation for implementing the Asynchronous Programming Model using
    /// reactive extensions, and with support for cancelable tasks.
    /// </summary>
    /// <typeparam name="TArg">The type of the argument.</typeparam>
    /// <typeparam name="TResult">The type of the result.</typeparam>
    public class RxAsyncOperation<TArg, TResult>
    {
        /// <summary>
        /// The operation which when invoked returns an observable sequence of results.
        /// </summary>
        private readonly Func<TArg, IObservable<TResult>> operation;

        /// <summary>
        /// The subscription to the observable operation.
        /// </summary>
        private IDisposable disposable = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxAsyncOperation{TArg,TResult}"/> class.
        /// </summary>
        /// <param name="operation">The operation.</param>
        public RxAsyncOperation(Func<TArg, IObservable<TResult>> operation)
        {
            this.operation = operation;
        }

        /// <summary>
        /// Begins the invocation of the asynchronous task.
        /// </summary>
        /// <param name="arg">The argument to the operation.</param>
        /// <param name="callback">The callback.  Only called if the operation completes successfully.</param>
        /// <param name="state">The state passed to the callback.</param>
        /// <returns>An async result.</returns>
        public IAsyncResult BeginInvoke(TArg arg, AsyncCallback callback, object state)
        {
            AsyncResult<TResult> asyncResult = new AsyncResult<TResult>(callback, state);
            // The first value completes the result and disposes the subscription, so any later
            // values are never seen. An error completes the result with the exception instead.
            // Only one subscription is tracked, so each instance supports one outstanding
            // invocation.
            this.disposable = this.operation(arg).Subscribe(r =>
                {
                    this.UnsubscribeIfPossible();
                    asyncResult.SetAsCompleted(r, completedSynchronously: false);
                },
                e =>
                {
                    this.UnsubscribeIfPossible();
                    asyncResult.SetAsCompleted(e, completedSynchronously: false);
                },
                () =>
                {
                    if (!asyncResult.IsCompleted)
                    {
                        this.UnsubscribeIfPossible();
                        asyncResult.SetAsCompleted(
                            new InvalidOperationException("The operation completed without producing a result."),
                            completedSynchronously: false);
                    }
                });

            // If the observable produced a value synchronously inside Subscribe,
            // UnsubscribeIfPossible ran before this.disposable was assigned. That subscription is
            // disposed here instead.
            if (asyncResult.IsCompleted)
            {
                this.UnsubscribeIfPossible();
            }

            return asyncResult;
        }

        /// <summary>
        /// Ends the asynchronous operation.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns>The result of the operation.</returns>
        public TResult EndInvoke(IAsyncResult asyncResult)
        {
            // The argument must come from this class's BeginInvoke. Any other IAsyncResult fails
            // the cast.
            return ((AsyncResult<TResult>)asyncResult).EndInvoke();
        }

        /// <summary>
        /// Unsubscribes if there is an outstanding subscription.
        /// </summary>
        private void UnsubscribeIfPossible()
        {
            if (this.disposable != null)
            {
                this.disposable.Dispose();
                this.disposable = null;
            }
        }
    }
}
