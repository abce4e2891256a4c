// Stand-in for Prism 4's event aggregator: IEventAggregator/EventAggregator hand out one event instance per event type.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Keeps one instance of each event type. The synchronization context of the thread that creates the aggregator (the
    /// UI thread in the application) is the one ThreadOption.UIThread subscribers are called on.
    /// </summary>
    [Export(typeof(IEventAggregator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (this.events)
            {
                EventBase existing;
                if (!this.events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { UIContext = this.uiContext };
                    this.events[typeof(TEventType)] = existing;
                }

                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// Where a subscriber is called: on the publishing thread, on the UI thread (posted to its synchronization context),
    /// or on a thread-pool thread.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    /// <summary>
    /// Identifies one subscription, for Unsubscribe.
    /// </summary>
    public class SubscriptionToken : IEquatable<SubscriptionToken>
    {
        private readonly Guid token = Guid.NewGuid();

        public bool Equals(SubscriptionToken other)
        {
            return other != null && this.token == other.token;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as SubscriptionToken);
        }

        public override int GetHashCode()
        {
            return this.token.GetHashCode();
        }
    }
}
