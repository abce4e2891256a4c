/*
 * Message recording the patient's notice of privacy practices: whether it was received, whether
 * the acknowledgement was signed, the received date, a reason and a privacy act date.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Notice of Privacy Practices")]
    public class ChangeNoticeOfPrivacyPractices : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public bool ReceivedByPatient { get; set; }

        public bool AcknowledgementSigned { get; set; }

        /// <summary>
        /// ReceivedDate and PrivacyAct are both nullable, so either can be left unset while the two
        /// bools always hold a value.
        /// </summary>
        public DateTime? ReceivedDate { get; set; }

        public string Reason { get; set; }

        public DateTime? PrivacyAct { get; set; }
    }
}
