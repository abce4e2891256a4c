/*
 * Counterpart of AddAccessBlocks for existing blocks: the clinic, a list of ChangeAccessBlock
 * entries, whether the change affects this week only, and that week's start and end.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Changing Access Blocks of a Clinic")]
    public class ChangeAccessBlocks
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public List<ChangeAccessBlock> AccessBlocks { get; set; }

        public bool WillChangeAffectThisWeekOnly { get; set; }

        public DateTime WeekStartDateTime { get; set; }

        public DateTime WeekEndDateTime { get; set; }
    }
}
