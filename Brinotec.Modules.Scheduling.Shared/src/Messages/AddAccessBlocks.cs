/*
 * Request to add access blocks to one clinic, as a list of AddAccessBlock entries. It also carries
 * a flag for whether the change affects this week only, and that week's start and end.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Adding Access Blocks to a Clinic")]
    public class AddAccessBlocks
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public List<AddAccessBlock> AccessBlocks { get; set; }

        public bool WillChangeAffectThisWeekOnly { get; set; }

        public DateTime WeekStartDateTime { get; set; }

        public DateTime WeekEndDateTime { get; set; }
    }
}
