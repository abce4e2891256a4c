/*
 * Message payload that changes one Medicaid eligibility period, picked by ParentId and
 * EligibilityId, giving its coverage type and a nullable start and end.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes an eligibility period of a Medicaid coverage.
    /// </summary>
    [MessageDoc("For changing a Medicaid Eligibility")]
    public class ChangeMedicaidEligibility : IMessage
    {
        public string MessageId { get; set; }

        public string ParentId { get; set; }

        public string EligibilityId { get; set; }

        public string CoverageType { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
