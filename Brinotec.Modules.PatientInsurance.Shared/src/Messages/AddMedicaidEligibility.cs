using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds an eligibility period to a Medicaid coverage; ParentId is its IEN.
    /// </summary>
    [MessageDoc("For adding a Medicaid Eligibility")]
    public class AddMedicaidEligibility : IMessage
    {
        public string MessageId { get; set; }

        public string ParentId { get; set; }

        public string CoverageType { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
