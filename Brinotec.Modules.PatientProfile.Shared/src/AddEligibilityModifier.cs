/*
 * Message asking for an eligibility modifier to be created; it names no patient, only the
 * modifier's description and type.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Adding an Eligibility Modifier")]
    public class AddEligibilityModifier : IMessage
    {
        public string MessageId { get; set; }

        public string ModifierDescription { get; set; }

        public string Type { get; set; }
    }
}
