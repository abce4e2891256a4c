/*
 * A HubBase subclass that reports its hub name as "AppointmentsHub"; its Send method takes a
 * string and has an empty body.
 */
using Brinotec.Infrastructure;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class AppointmentsHub : HubBase
    {
        protected override string GetHubName()
        {
            return "AppointmentsHub";
        }

        public void Send(string data)
        {
        }
    }
}
