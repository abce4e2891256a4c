/*
 * Message that asks to remove the patient's preferred name, carrying the name text beside
 * PatientId and MessageId.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Removing Patient's Preferred Name")]
    public class RemovePreferredName : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string PreferredNameText { get; set; }
    }
}
