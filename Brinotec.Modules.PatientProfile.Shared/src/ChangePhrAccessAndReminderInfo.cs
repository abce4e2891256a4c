/*
 * Message that sets personal health record access for the patient named by PatientId; the access
 * flag and both dates are nullable, so any of them can be empty.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Personal Health Record Access")]
    public class ChangePhrAccessAndReminderInfo : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public bool? PhrAccess { get; set; }

        public DateTime? PhrAccessDate { get; set; }

        public DateTime? PhrHandoutDate { get; set; }
    }
}
