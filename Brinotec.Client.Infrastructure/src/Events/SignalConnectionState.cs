/*
 * Connection states numbered 0 to 5 in declaration order, so default(SignalConnectionState) is
 * Connected, not None.
 */
namespace Brinotec.Client.Infrastructure.Events
{
    public enum SignalConnectionState
    {
        Connected,
        Disconnected,
        ConnectionSlow,
        None,
        Reconnecting,
        Reconnected
    }
}
