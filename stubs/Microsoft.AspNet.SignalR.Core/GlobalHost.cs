// Stand-in for SignalR's GlobalHost and hub contexts (the SignalR server is not served): every push is written to the log.
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;

namespace Microsoft.AspNet.SignalR
{
    public static class GlobalHost
    {
        public static IConnectionManager ConnectionManager { get; } = new LoggingConnectionManager();
    }

    public interface IConnectionManager
    {
        IHubContext GetHubContext(string hubName);
    }

    public interface IHubContext
    {
        IHubConnectionContext Clients { get; }
    }

    public interface IHubConnectionContext
    {
        /// <summary>All clients of the hub: any method called on it is a push to them.</summary>
        dynamic All { get; }
    }

    internal class LoggingConnectionManager : IConnectionManager
    {
        public IHubContext GetHubContext(string hubName)
        {
            return new LoggingHubContext(hubName);
        }
    }

    internal class LoggingHubContext : IHubContext, IHubConnectionContext
    {
        public LoggingHubContext(string hubName)
        {
            All = new LoggingClientProxy(hubName + ".All");
        }

        public IHubConnectionContext Clients
        {
            get { return this; }
        }

        public dynamic All { get; }
    }

    /// <summary>Writes each client method call, e.g. say(signal), with its arguments as JSON to the "SignalR" log.</summary>
    internal class LoggingClientProxy : DynamicObject
    {
        private static readonly Logger Log = LogManager.GetLogger("SignalR");
        private readonly string target;

        public LoggingClientProxy(string target)
        {
            this.target = target;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            Log.Info("Push {0}.{1}({2})", target, binder.Name, string.Join(", ", args.Select(a => JsonConvert.SerializeObject(a))));
            result = Task.FromResult(0);
            return true;
        }
    }
}
