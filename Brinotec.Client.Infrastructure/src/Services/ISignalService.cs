/*
 * Returns SignalR hub proxies by name and starts or restarts the connection for a set of hub
 * names; both calls return a Task to await.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;

namespace Brinotec.Client.Infrastructure.Services
{
    public interface ISignalService
    {
        IHubProxy GetProxy(string hubName);
        Task ReStartConnectionAsync(IEnumerable<string> hubs);
        Task StartConnectionAsync(IEnumerable<string> hubs);
    }
}
