/*
 * A patient command message that changes a waiting list entry. It sets the entry's priority, its
 * reason for being added, its provider, its recall date and its comments.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Changing a Patient's Entry on a Waiting List")]
    public class UpdateWaitingListItem
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public string PatientId { get; set; }

        public string WaitingListIemId { get; set; }

        public string PriorityId { get; set; }

        public string ReasonAddedToListId { get; set; }

        public string ProviderId { get; set; }

        public DateTime RecallDate { get; set; }

        public string Comments { get; set; }
    }
}
