/*
 * A plain message for changing a patient's Social Security number. It carries the number and a
 * reason field for not providing one, both as plain strings with no format checks here.
 */
using System.Diagnostics.CodeAnalysis;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying a Patient's Social Security Number")]
    public class ChangePatientSocialSecurity : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string SocialSecurityNumber { get; set; }

        public string ReasonForNotProvidingSocialSecurity { get; set; }
    }
}
