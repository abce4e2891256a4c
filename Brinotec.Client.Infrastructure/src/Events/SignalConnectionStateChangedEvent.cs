/*
 * Reports a connection-state transition with both the new and the previous state, fixed at
 * construction. The constructor takes the current state first.
 */
namespace Brinotec.Client.Infrastructure.Events
{
    public class SignalConnectionStateChangedEvent : ICompositeEvent
    {
        public SignalConnectionState Current { get; private set; }

        public SignalConnectionState Previous { get; private set; }

        public SignalConnectionStateChangedEvent(SignalConnectionState current, SignalConnectionState previous)
        {
            Current = current;
            Previous = previous;
        }
    }
}
