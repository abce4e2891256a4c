/*
 * Message payload that changes one railroad eligibility period. It is AddRailroadEligibility plus
 * EligibilityId, so ParentId and EligibilityId together pick the period.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes an eligibility period of a patient's railroad retirement.
    /// </summary>
    [MessageDoc("For changing a Railroad Eligibility")]
    public class ChangeRailroadEligibility : IMessage
    {
        public string MessageId { get; set; }

        public string ParentId { get; set; }

        public string EligibilityId { get; set; }

        public long? PlanId { get; set; }

        public string GroupInsuranceId { get; set; }

        public string GenderId { get; set; }

        public string CoverageType { get; set; }

        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// Both bounds are nullable, and nothing here checks that StartDate comes before EndDate.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string IdNumber { get; set; }

        public string RailroadName { get; set; }

        public string PersonCode { get; set; }
    }
}
