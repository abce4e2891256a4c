/*
 * Request to block one time range of a clinic's availability, given by its start and end, together
 * with the start and end of the week it falls in.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Blocking a Time Range of a Clinic's Availability")]
    public class AddAvailabilityTemporaryBlock
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public DateTime StartOfBlockDateTime { get; set; }

        public DateTime EndOfBlockDateTime { get; set; }

        public DateTime WeekStartDateTime { get; set; }

        public DateTime WeekEndDateTime { get; set; }
    }
}
