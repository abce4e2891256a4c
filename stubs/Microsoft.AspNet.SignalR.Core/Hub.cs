// Stand-in for SignalR's Hub (the SignalR server is not served): a plain stand-in, no connection ever reaches a hub.
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>Base of the application's hubs; the connection events complete at once.</summary>
    public abstract class Hub
    {
        /// <summary>The calling connection.</summary>
        public HubCallerContext Context { get; set; }

        public virtual Task OnConnected()
        {
            return Task.FromResult(0);
        }

        public virtual Task OnDisconnected(bool stopCalled)
        {
            return Task.FromResult(0);
        }

        public virtual Task OnReconnected()
        {
            return Task.FromResult(0);
        }
    }

    /// <summary>The connection a hub call comes from.</summary>
    public class HubCallerContext
    {
        public HubCallerContext(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }
    }
}
