using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds a period to a guarantor; ParentId is the guarantor's id.
    /// </summary>
    [MessageDoc("For adding a Guarantor Eligibility")]
    public class AddGuarantorEligibility : IMessage
    {
        public string MessageId { get; set; }

        public string ParentId { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
