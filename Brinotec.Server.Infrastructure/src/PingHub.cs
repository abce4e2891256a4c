namespace Brinotec.Infrastructure
{
    public class PingHub : HubBase
    {
        /// <summary>
        /// Left empty on purpose: a call that returns shows the client the hub connection works.
        /// </summary>
        public void Ping()
        {
            // is called by the client, just to check whether this hub is ok
        }
    }
}
