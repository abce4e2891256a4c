using System;

namespace Brinotec.Modules.Scheduling.Messages
{
    /// <summary>
    /// An access block to add: Slots appointments of an access type from StartDateTime to EndDateTime.
    /// </summary>
    public class AddAccessBlock
    {
        public string AccessTypeId { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public int Slots { get; set; }
    }
}
