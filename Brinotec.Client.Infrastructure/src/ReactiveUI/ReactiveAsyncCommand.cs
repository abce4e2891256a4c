using System;
using System.Reactive;
using System.Reactive.Subjects;

namespace Brinotec.Client.Infrastructure.ReactiveUI
{
    /// <summary>
    /// A command that runs one asynchronous operation at a time. It can execute while the latest
    /// value of its can-execute observable is true and no operation is in flight. Execute starts
    /// an operation; it ends when the observable made by the registered function completes or
    /// fails, or when AsyncCompletedNotification is signalled.
    /// </summary>
    public class ReactiveAsyncCommand : IReactiveAsyncCommand
    {
        private readonly Subject<object> executed = new Subject<object>();
        private readonly BehaviorSubject<int> itemsInflight = new BehaviorSubject<int>(0);
        private readonly BehaviorSubject<bool> canExecuteObservable = new BehaviorSubject<bool>(true);
        private bool canExecuteValue = true;

        /// <summary>
        /// The can-execute observable is subscribed once, here; null means always allowed.
        /// </summary>
        public ReactiveAsyncCommand(IObservable<bool> canExecute = null)
        {
            AsyncStartedNotification = new Subject<Unit>();
            AsyncCompletedNotification = new Subject<Unit>();
            AsyncStartedNotification.Subscribe(_ => SetInflight(itemsInflight.Value + 1));
            // A completion with nothing in flight (signalled twice for one run) leaves the count at 0.
            AsyncCompletedNotification.Subscribe(_ => SetInflight(Math.Max(0, itemsInflight.Value - 1)));
            if (canExecute != null)
            {
                canExecute.Subscribe(x =>
                    {
                        canExecuteValue = x;
                        UpdateCanExecute();
                    });
            }
        }

        public event EventHandler CanExecuteChanged;

        public IObservable<int> ItemsInflight
        {
            get { return itemsInflight; }
        }

        public ISubject<Unit> AsyncStartedNotification { get; private set; }

        public ISubject<Unit> AsyncCompletedNotification { get; private set; }

        public IObservable<bool> CanExecuteObservable
        {
            get { return canExecuteObservable; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecuteObservable.Value;
        }

        /// <summary>
        /// Counts the operation as started, then hands the parameter to the registered functions.
        /// </summary>
        public void Execute(object parameter)
        {
            AsyncStartedNotification.OnNext(Unit.Default);
            executed.OnNext(parameter);
        }

        /// <summary>
        /// Runs calculationFunc with each Execute parameter and ends the operation when its
        /// observable terminates; the returned observable yields the values it produces.
        /// </summary>
        public IObservable<TResult> RegisterAsyncObservable<TResult>(Func<object, IObservable<TResult>> calculationFunc)
        {
            var results = new Subject<TResult>();
            executed.Subscribe(parameter => calculationFunc(parameter).Subscribe(
                results.OnNext,
                ex => AsyncCompletedNotification.OnNext(Unit.Default),
                () => AsyncCompletedNotification.OnNext(Unit.Default)));
            return results;
        }

        public IDisposable Subscribe(IObserver<object> observer)
        {
            return executed.Subscribe(observer);
        }

        private void SetInflight(int count)
        {
            itemsInflight.OnNext(count);
            UpdateCanExecute();
        }

        private void UpdateCanExecute()
        {
            var value = canExecuteValue && itemsInflight.Value == 0;
            if (value != canExecuteObservable.Value)
            {
                canExecuteObservable.OnNext(value);
                var handler = CanExecuteChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }
    }
}
