/*
 * Message payload that names a guarantor period by ParentId and EligibilityId and gives its new
 * start and end, either of which may be null.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes a period of a guarantor.
    /// </summary>
    [MessageDoc("For changing a Guarantor Eligibility")]
    public class ChangeGuarantorEligibility : IMessage
    {
        public string MessageId { get; set; }

        public string ParentId { get; set; }

        public string EligibilityId { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
