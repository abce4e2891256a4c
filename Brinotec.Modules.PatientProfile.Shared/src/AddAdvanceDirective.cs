/*
 * Message asking for an advance directive to be added to the patient named by PatientId, with its
 * entry date, type, reason and directive flag.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For adding an Advance Directive")]
    public class AddAdvanceDirective : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public DateTime DateOfEntry { get; set; }

        /// <summary>
        /// Nullable, so null is a third value alongside true and false.
        /// </summary>
        public bool? Directive { get; set; }

        public string Reason { get; set; }

        public string TypeId { get; set; }
    }
}
