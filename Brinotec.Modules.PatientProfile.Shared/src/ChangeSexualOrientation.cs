/*
 * Message that carries a sexual orientation text, an Other text and an entry date for the patient
 * named by PatientId; DateEntered is non-nullable and defaults to DateTime.MinValue.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Sexual Orientation")]
    public class ChangeSexualOrientation : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string SexualOrientationText { get; set; }

        public string Other { get; set; }

        public DateTime DateEntered { get; set; }
    }
}
