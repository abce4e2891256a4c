/*
 * A HubBase subclass that reports its hub name as "AccessBlockHub"; its Send method takes a string
 * and has an empty body.
 */
using Brinotec.Infrastructure;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class AccessBlockHub : HubBase
    {
        public void Send(string data)
        {
        }

        protected override string GetHubName()
        {
            return "AccessBlockHub";
        }
    }
}
