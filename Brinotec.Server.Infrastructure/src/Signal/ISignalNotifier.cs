/*
 * Pushes an object to the SignalR hub named by the first argument.
 */
namespace Brinotec.Infrastructure.Signal
{
    public interface ISignalNotifier
    {
        void Notfiy(string signalRHubName, object signalObject);
    }
}
