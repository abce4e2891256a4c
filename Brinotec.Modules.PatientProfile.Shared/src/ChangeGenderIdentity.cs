/*
 * Message setting the patient's gender identity from text, with an Other value and the entry date.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Gender Identity")]
    public class ChangeGenderIdentity : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string GenderIdentityText { get; set; }

        public string Other { get; set; }

        /// <summary>
        /// DateEntered is not nullable, so an omitted date arrives as DateTime.MinValue.
        /// </summary>
        public DateTime DateEntered { get; set; }
    }
}
