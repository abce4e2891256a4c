using System;

namespace Brinotec.Modules.Scheduling.Messages
{
    /// <summary>
    /// An access block to change, by its id, to the times, slots and access type given.
    /// </summary>
    public class ChangeAccessBlock
    {
        public string AccessBlockId { get; set; }

        public string AccessTypeId { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public int Slots { get; set; }
    }
}
