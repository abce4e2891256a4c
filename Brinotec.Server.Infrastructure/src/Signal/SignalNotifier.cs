/*
 * Broadcasts the message to every client connected to the named SignalR hub by invoking their
 * client-side say method.
 */
using Microsoft.AspNet.SignalR;

namespace Brinotec.Infrastructure.Signal
{
	public class SignalNotifier : ISignalNotifier
	{
		public void Notfiy(string hub, object message)
		{
			var context = GlobalHost.ConnectionManager.GetHubContext(hub);

			context.Clients.All.say(message);
		}
	}
}
