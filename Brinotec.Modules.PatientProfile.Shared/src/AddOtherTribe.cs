/*
 * Message asking for another tribe to be recorded for the patient, with the tribe's id and a
 * quantum kept as text.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Adding an Other Tribe")]
    public class AddOtherTribe : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string TribeId { get; set; }

        public string TribeQuantum { get; set; }
    }
}
