/*
 * Message that asks to remove personal health record access and handout entries of the patient
 * named by PatientId, given their nullable dates.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Removing Patient's Personal Health Record Access and Handout")]
    public class RemovePhrAccessAndHandout : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public DateTime? PhrAccessDate { get; set; }

        public DateTime? PhrHandoutDate { get; set; }
    }
}
