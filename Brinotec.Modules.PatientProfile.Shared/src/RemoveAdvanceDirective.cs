/*
 * A plain message for deleting a patient's advance directive, named by its AdvanceDirectiveId
 * together with the patient id.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For deleting Advance Directive")]
    public class RemoveAdvanceDirective : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string AdvanceDirectiveId { get; set; }

        public string PatientId { get; set; }
    }
}
