namespace Brinotec.Common.Resources
{
    using Microsoft.AspNet.SignalR;

    /// <summary>
    /// SignalR patients controller
    /// </summary>
    public class PatientsHub : Hub
    {
        /// <summary>
        /// Service method to send updates.
        /// </summary>
        /// <param name="data">message to send to all listeners of database updates</param>
        public void Send(string data)
        {
        }
    }
}
