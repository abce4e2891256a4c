/*
 * Message setting the patient's legal sex from text, with its source, an optional effective date
 * and an entry date.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Legal Sex")]
    public class ChangeLegalSex : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string LegalSexText { get; set; }

        public string Source { get; set; }

        public DateTime? EffectiveDate { get; set; }

        /// <summary>
        /// EffectiveDate may be null, while DateEntered always holds a value, which is
        /// DateTime.MinValue if it was never set.
        /// </summary>
        public DateTime DateEntered { get; set; }
    }
}
