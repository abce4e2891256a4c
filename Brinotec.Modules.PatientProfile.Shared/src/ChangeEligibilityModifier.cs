/*
 * Message asking for the eligibility modifier with the given id to take a new description and
 * type; apart from that id its fields match AddEligibilityModifier.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying an Eligibility Modifier")]
    public class ChangeEligibilityModifier : IMessage
    {
        public string MessageId { get; set; }

        public string EligibilityModifierId { get; set; }

        public string ModifierDescription { get; set; }

        public string Type { get; set; }
    }
}
