/*
 * Message that asks to remove a gender identity entry of the patient named by PatientId, given its
 * text, Other text and entry date.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Removing Patient's Gender Identity")]
    public class RemoveGenderIdentity : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string GenderIdentityText { get; set; }

        public string Other { get; set; }

        public DateTime DateEntered { get; set; }
    }
}
