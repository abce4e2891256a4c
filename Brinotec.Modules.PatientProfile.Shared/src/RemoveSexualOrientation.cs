/*
 * Message that asks to remove a sexual orientation entry of the patient named by PatientId, given
 * its text, Other text and non-nullable entry date.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Removing Patient's Sexual Orientation")]
    public class RemoveSexualOrientation : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string SexualOrientationText { get; set; }

        public string Other { get; set; }

        public DateTime DateEntered { get; set; }
    }
}
