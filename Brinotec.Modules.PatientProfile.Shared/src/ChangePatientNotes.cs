/*
 * Message that carries a replacement notes text for the patient named by PatientId, with its own
 * MessageId.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Notes")]
    public class ChangePatientNotes : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string Notes { get; set; }
    }
}
