/*
 * SignalR hub whose Send method takes a string and does no work.
 */
using Microsoft.AspNet.SignalR;

namespace Brinotec.Modules.Adt.Resources
{
	public class RoomBedHub : Hub
	{
		public void Send(string data)
		{
		}
	}
}
