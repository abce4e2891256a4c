/*
 * Message that carries a pronouns text and a separate PronounOther text for the patient named by
 * PatientId.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Pronouns")]
    public class ChangePronouns : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string PronounsText { get; set; }

        public string PronounOther { get; set; }
    }
}
