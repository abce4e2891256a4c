using Microsoft.AspNet.SignalR;

namespace Brinotec.Modules.Adt.Resources
{
	/// <summary>
	/// SignalR hub whose Send method takes a string and does no work.
	/// </summary>
	public class WardConfigurationHub : Hub
	{
		public void Send(string data)
		{
		}
	}
}
