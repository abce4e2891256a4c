/*
 * A command message that removes access blocks from a clinic. AvailabilityConfigurationViewModel
 * fills ClinicId, the this-week-only flag and the displayed week's start and end just before
 * sending it.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Removing Access Blocks from a Clinic")]
    public class RemoveAccessBlocks
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public List<RemoveAccessBlock> AccessBlocks { get; set; }

        public bool WillChangeAffectThisWeekOnly { get; set; }

        public DateTime WeekStartDateTime { get; set; }

        public DateTime WeekEndDateTime { get; set; }
    }
}
