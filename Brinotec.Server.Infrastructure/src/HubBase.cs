/*
 * Base class for SignalR hubs that writes an Info log line on connect, disconnect and reconnect,
 * then defers to the standard Hub handling. Each line names the hub via GetHubName and gives the
 * SignalR connection Id.
 */
using Microsoft.AspNet.SignalR;
using NLog;

namespace Brinotec.Infrastructure
{
    public abstract class HubBase : Hub
    {
        private readonly Logger logger;

        public HubBase()
        {
            // The logger name is a fixed string, so every derived hub logs under the same logger.
            logger = LogManager.GetLogger("HubName");
        }

        public override System.Threading.Tasks.Task OnConnected()
        {
            if (logger.IsInfoEnabled)
            {
                logger.Info("Hub connected, Hubname={0}, Connection Id={1}", GetHubName(), Context.ConnectionId);
            }
            return base.OnConnected();
        }

        public override System.Threading.Tasks.Task OnDisconnected(bool stopCalled)
        {
            logger.Info("Hub disconnected, Hubname={0}, Connection Id={1}", GetHubName(), Context.ConnectionId);
            return base.OnDisconnected(stopCalled);
        }

        public override System.Threading.Tasks.Task OnReconnected()
        {
            logger.Info("Hub re-connected, Hubname={0}, Connection Id={1}", GetHubName(), Context.ConnectionId);
            return base.OnReconnected();
        }

        /// <summary>
        /// Override to put a hub name in the log lines; the base returns an empty string.
        /// </summary>
        protected virtual string GetHubName()
        {
            return "";
        }
    }
}
