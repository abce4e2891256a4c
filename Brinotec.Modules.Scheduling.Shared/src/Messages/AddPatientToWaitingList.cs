/*
 * Request to add a patient to a waiting list, marked as a patient message by IPatientMessage.
 * Related records go by id, and RecallDate can be null.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Adding a Patient to the Waiting List of a Clinic")]
    public class AddPatientToWaitingList
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string ResourceId { get; set; }

        public string PriorityId { get; set; }

        public string ReasonAddedToListId { get; set; }

        public string ProviderId { get; set; }

        public DateTime? RecallDate { get; set; }

        public string Comments { get; set; }
    }
}
