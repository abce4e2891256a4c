// Stand-in for SignalR's MapSignalR (the SignalR server is not served): maps nothing, says so in the log.
using NLog;

namespace Owin
{
    public static class OwinExtensions
    {
        /// <summary>No SignalR endpoint is served by this stand-in; pushes are only logged.</summary>
        public static IAppBuilder MapSignalR(this IAppBuilder builder)
        {
            LogManager.GetLogger("SignalR").Info("MapSignalR: no SignalR endpoint is served (stand-in); pushes are written to this log");
            return builder;
        }
    }
}
