/*
 * A plain message for changing a patient's advance directive record. It carries the record's id,
 * the entry date, a directive flag, a type id and a reason, and has no logic of its own.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For updating Advance Directive")]
    public class ChangeAdvanceDirective : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string AdvanceDirectiveId { get; set; }

        public string PatientId { get; set; }

        public DateTime DateOfEntry { get; set; }

        public bool Directive { get; set; }

        public string TypeId { get; set; }

        public string Reason { get; set; }
    }
}
