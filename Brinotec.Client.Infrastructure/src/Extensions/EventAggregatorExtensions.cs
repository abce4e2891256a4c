/*
 * Lets callers publish, subscribe and unsubscribe on an IEventAggregator by payload type alone.
 * Every extension method forwards to the static Provider, which the default implementation
 * resolves to CompositePresentationEvent of that payload type. Publishers and subscribers of the
 * same TEvent meet on one event object. Replacing Provider redirects every later call in the
 * process.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace Brinotec.Client.Infrastructure.Extensions
{
    /// <summary>
    /// Publish, Subscribe and Unsubscribe by payload type on any IEventAggregator, e.g.
    /// EventAggregator.Publish(new DivisionChangedEvent()). Each payload type has its own
    /// CompositePresentationEvent&lt;TEvent&gt;; the work is done by Provider.
    /// </summary>
    public static class EventAggregatorExtensions
    {
        /// <summary>
        /// Static, so one provider is shared by all callers; it starts as the Prism-backed
        /// implementation.
        /// </summary>
        private static IEventAggregatorExtensionsProvider provider = new EventAggregatorExtensionsProvider();

        /// <summary>
        /// Each extension method reads this on every call, so a replacement affects later calls but
        /// leaves existing subscriptions where they were made.
        /// </summary>
        public static IEventAggregatorExtensionsProvider Provider
        {
            get { return provider; }
            set { provider = value; }
        }

        public static void Publish<TEvent>(this IEventAggregator eventAggregator, TEvent publishEvent)
        {
            Provider.Publish(eventAggregator, publishEvent);
        }

        public static SubscriptionToken Subscribe<TEvent>(this IEventAggregator eventAggregator, Action<TEvent> subscription)
        {
            return Provider.Subscribe(eventAggregator, subscription);
        }

        public static SubscriptionToken Subscribe<TEvent>(this IEventAggregator eventAggregator, Action<TEvent> subscription, bool keepSubscriberReferenceAlive)
        {
            return Provider.Subscribe(eventAggregator, subscription, keepSubscriberReferenceAlive);
        }

        public static SubscriptionToken Subscribe<TEvent>(this IEventAggregator eventAggregator, Action<TEvent> subscription, ThreadOption threadOption, bool keepSubscriberReferenceAlive = false, Predicate<TEvent> filter = null)
        {
            return Provider.Subscribe(eventAggregator, subscription, threadOption, keepSubscriberReferenceAlive, filter);
        }

        /// <summary>
        /// TEvent must be given explicitly and must match the type used when subscribing; otherwise
        /// the token is looked up on a different event.
        /// </summary>
        public static void Unsubscribe<TEvent>(this IEventAggregator eventAggregator, SubscriptionToken token)
        {
            Provider.Unsubscribe<TEvent>(eventAggregator, token);
        }

        /// <summary>
        /// Removes by delegate rather than token, again on the event of TEvent only.
        /// </summary>
        public static void Unsubscribe<TEvent>(this IEventAggregator eventAggregator, Action<TEvent> subscription)
        {
            Provider.Unsubscribe(eventAggregator, subscription);
        }
    }

    /// <summary>
    /// Goes through eventAggregator.GetEvent&lt;CompositePresentationEvent&lt;TEvent&gt;&gt;(), with
    /// Prism's defaults where an argument is left out (publisher thread, weak reference).
    /// </summary>
    public class EventAggregatorExtensionsProvider : IEventAggregatorExtensionsProvider
    {
        /// <summary>
        /// GetEvent returns the same event instance for a TEvent on a given aggregator, so this
        /// reaches every subscriber of that payload type.
        /// </summary>
        public void Publish<TEvent>(IEventAggregator eventAggregator, TEvent publishEvent)
        {
            eventAggregator.GetEvent<CompositePresentationEvent<TEvent>>().Publish(publishEvent);
        }

        public SubscriptionToken Subscribe<TEvent>(IEventAggregator eventAggregator, Action<TEvent> subscription)
        {
            return eventAggregator.GetEvent<CompositePresentationEvent<TEvent>>().Subscribe(subscription);
        }

        public SubscriptionToken Subscribe<TEvent>(IEventAggregator eventAggregator, Action<TEvent> subscription, bool keepSubscriberReferenceAlive)
        {
            return eventAggregator.GetEvent<CompositePresentationEvent<TEvent>>().Subscribe(subscription, keepSubscriberReferenceAlive);
        }

        /// <summary>
        /// A null filter means every published payload reaches the subscriber.
        /// </summary>
        public SubscriptionToken Subscribe<TEvent>(IEventAggregator eventAggregator, Action<TEvent> subscription, ThreadOption threadOption, bool keepSubscriberReferenceAlive = false, Predicate<TEvent> filter = null)
        {
            return eventAggregator.GetEvent<CompositePresentationEvent<TEvent>>().Subscribe(subscription, threadOption, keepSubscriberReferenceAlive, filter);
        }

        public void Unsubscribe<TEvent>(IEventAggregator eventAggregator, SubscriptionToken token)
        {
            eventAggregator.GetEvent<CompositePresentationEvent<TEvent>>().Unsubscribe(token);
        }

        /// <summary>
        /// Matches the subscription by its delegate.
        /// </summary>
        public void Unsubscribe<TEvent>(IEventAggregator eventAggregator, Action<TEvent> subscription)
        {
            eventAggregator.GetEvent<CompositePresentationEvent<TEvent>>().Unsubscribe(subscription);
        }
    }
}
