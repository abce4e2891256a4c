/*
 * Wraps Prism's event aggregator behind an interface that takes the aggregator as the first
 * argument of every call, so the wrapper needs no aggregator of its own. Each Subscribe overload
 * returns a SubscriptionToken that the token overload of Unsubscribe accepts; the other
 * Unsubscribe overload identifies the subscription by its original action instead.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace Brinotec.Client.Infrastructure.Extensions
{
    public interface IEventAggregatorExtensionsProvider
    {
        void Publish<TEvent>(IEventAggregator eventAggregator, TEvent publishEvent);
        SubscriptionToken Subscribe<TEvent>(IEventAggregator eventAggregator, Action<TEvent> subscription);
        SubscriptionToken Subscribe<TEvent>(IEventAggregator eventAggregator, Action<TEvent> subscription, bool keepSubscriberReferenceAlive);
        /// <summary>
        /// This mirrors Prism's Subscribe parameters, where a false keepSubscriberReferenceAlive
        /// holds the action weakly, so a subscriber nothing else references may be collected and
        /// stop receiving events.
        /// </summary>
        SubscriptionToken Subscribe<TEvent>(IEventAggregator eventAggregator, Action<TEvent> subscription, ThreadOption threadOption, bool keepSubscriberReferenceAlive = false, Predicate<TEvent> filter = null);
        void Unsubscribe<TEvent>(IEventAggregator eventAggregator, SubscriptionToken token);
        void Unsubscribe<TEvent>(IEventAggregator eventAggregator, Action<TEvent> subscription);
    }
}
