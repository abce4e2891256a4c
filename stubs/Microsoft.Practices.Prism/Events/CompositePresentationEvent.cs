// Stand-in for Prism 4's EventBase and CompositePresentationEvent<TPayload>: subscriptions with thread option, weak or strong
// subscriber references and a filter; publishing calls every live subscriber whose filter accepts the payload.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// Holds the subscriptions of one event. Subscriptions whose subscriber was collected are dropped when the event is
    /// published.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        internal SynchronizationContext UIContext { get; set; }

        internal SubscriptionToken InternalSubscribe(Subscription subscription)
        {
            lock (this.subscriptions)
            {
                this.subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        internal void InternalPublish(Action<Subscription> deliver)
        {
            Subscription[] current;
            lock (this.subscriptions)
            {
                this.subscriptions.RemoveAll(s => !s.IsAlive);
                current = this.subscriptions.ToArray();
            }

            foreach (var subscription in current)
            {
                deliver(subscription);
            }
        }

        internal void InternalUnsubscribe(Predicate<Subscription> match)
        {
            lock (this.subscriptions)
            {
                var subscription = this.subscriptions.FirstOrDefault(s => match(s));
                if (subscription != null)
                {
                    this.subscriptions.Remove(subscription);
                }
            }
        }

        internal bool InternalContains(Predicate<Subscription> match)
        {
            lock (this.subscriptions)
            {
                return this.subscriptions.Any(s => match(s));
            }
        }

        /// <summary>
        /// A subscriber delegate held strongly, or weakly through its target so the subscription does not keep the
        /// subscriber alive.
        /// </summary>
        internal sealed class DelegateReference
        {
            private readonly Delegate strongDelegate;
            private readonly WeakReference weakTarget;
            private readonly MethodInfo method;
            private readonly Type delegateType;

            public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
            {
                if (keepReferenceAlive || @delegate.Target == null)
                {
                    this.strongDelegate = @delegate;
                }
                else
                {
                    this.weakTarget = new WeakReference(@delegate.Target);
                    this.method = @delegate.Method;
                    this.delegateType = @delegate.GetType();
                }
            }

            /// <summary>
            /// The delegate, or null once a weakly held target was collected.
            /// </summary>
            public Delegate Target
            {
                get
                {
                    if (this.strongDelegate != null)
                    {
                        return this.strongDelegate;
                    }

                    var target = this.weakTarget.Target;
                    return target == null ? null : Delegate.CreateDelegate(this.delegateType, target, this.method);
                }
            }

            public bool Matches(Delegate other)
            {
                if (this.strongDelegate != null)
                {
                    return this.strongDelegate.Equals(other);
                }

                return other != null && this.method == other.Method && ReferenceEquals(this.weakTarget.Target, other.Target);
            }
        }

        internal sealed class Subscription
        {
            public Subscription(DelegateReference action, DelegateReference filter, ThreadOption threadOption, SynchronizationContext uiContext)
            {
                this.Action = action;
                this.Filter = filter;
                this.ThreadOption = threadOption;
                this.UIContext = uiContext;
                this.Token = new SubscriptionToken();
            }

            public DelegateReference Action { get; private set; }

            public DelegateReference Filter { get; private set; }

            public ThreadOption ThreadOption { get; private set; }

            /// <summary>
            /// Where UIThread subscribers are called.
            /// </summary>
            public SynchronizationContext UIContext { get; private set; }

            public SubscriptionToken Token { get; private set; }

            public bool IsAlive
            {
                get { return this.Action.Target != null && (this.Filter == null || this.Filter.Target != null); }
            }
        }
    }

    /// <summary>
    /// An event carrying a TPayload.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return this.Subscribe(action, threadOption, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// With keepSubscriberReferenceAlive false the action and filter are held weakly: once their target is collected
        /// the subscription ends by itself. UIThread subscribers are called through the synchronization context of the
        /// thread that created the aggregator, or else of the subscribing thread.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            var actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
            var filterReference = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive);
            // UIThread subscribers are posted to the synchronization context the aggregator
            // captured, or else the subscribing thread's; Prism 4 dispatches them through the
            // application's Dispatcher instead.
            var uiContext = threadOption == ThreadOption.UIThread ? this.UIContext ?? SynchronizationContext.Current : null;
            return this.InternalSubscribe(new Subscription(actionReference, filterReference, threadOption, uiContext));
        }

        public virtual void Publish(TPayload payload)
        {
            this.InternalPublish(subscription => this.Deliver(subscription, payload));
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            this.InternalUnsubscribe(s => s.Token.Equals(token));
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            this.InternalUnsubscribe(s => s.Action.Matches(subscriber));
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            return this.InternalContains(s => s.Token.Equals(token));
        }

        public virtual bool Contains(Action<TPayload> subscriber)
        {
            return this.InternalContains(s => s.Action.Matches(subscriber));
        }

        private void Deliver(Subscription subscription, TPayload payload)
        {
            var action = subscription.Action.Target as Action<TPayload>;
            var filter = subscription.Filter == null ? null : subscription.Filter.Target as Predicate<TPayload>;
            if (action == null || (subscription.Filter != null && filter == null))
            {
                return;
            }

            // The filter is checked inside the posted or queued call, so for UIThread and
            // BackgroundThread subscribers it runs on the target thread; Prism 4 checks the filter
            // on the publishing thread and dispatches only the action.
            Action call = () =>
            {
                if (filter == null || filter(payload))
                {
                    action(payload);
                }
            };

            switch (subscription.ThreadOption)
            {
                case ThreadOption.UIThread:
                    if (subscription.UIContext != null)
                    {
                        subscription.UIContext.Post(state => call(), null);
                    }
                    else
                    {
                        call();
                    }

                    break;
                case ThreadOption.BackgroundThread:
                    ThreadPool.QueueUserWorkItem(state => call());
                    break;
                default:
                    call();
                    break;
            }
        }
    }
}
