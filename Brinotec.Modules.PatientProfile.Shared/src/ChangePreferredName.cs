/*
 * Message that carries a new preferred name text for the patient named by PatientId, with its own
 * MessageId.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Preferred Name")]
    public class ChangePreferredName : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string PreferredNameText { get; set; }
    }
}
