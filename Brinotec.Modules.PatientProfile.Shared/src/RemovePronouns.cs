/*
 * Message that asks to remove the patient's pronouns, carrying the pronouns text and the
 * PronounOther text beside PatientId.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Removing Patient's Pronouns")]
    public class RemovePronouns : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string PronounsText { get; set; }

        public string PronounOther { get; set; }
    }
}
