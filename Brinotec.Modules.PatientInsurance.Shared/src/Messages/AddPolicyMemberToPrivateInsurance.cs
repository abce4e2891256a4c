/*
 * Message payload linking a patient to a private insurance policy; it holds only properties, and
 * ChangePrivateInsurancePolicyMember repeats them with PrivateInsuranceId added.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds a patient as a member of a private insurance policy.
    /// </summary>
    [MessageDoc("For adding a Private Insurance")]
    public class AddPolicyMemberToPrivateInsurance : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        /// <summary>
        /// PolicyHolderId is a string, while InsurerId and CoverageId are nullable longs.
        /// </summary>
        public string PolicyHolderId { get; set; }

        public long? InsurerId { get; set; }

        public string RelationshipToInsuredId { get; set; }

        public long? CoverageId { get; set; }

        public string InsuredName { get; set; }

        public string MemberNumber { get; set; }

        public string PersonCode { get; set; }

        public string PrimaryCareProvider { get; set; }

        public DateTime? CardFilingDate { get; set; }

        /// <summary>
        /// CardOnFile is a plain bool, so an unset value reads as false rather than unknown.
        /// </summary>
        public bool CardOnFile { get; set; }

        /// <summary>
        /// EligibilityStartDate is not nullable, so an omitted value becomes DateTime.MinValue;
        /// EligibilityEndDate may be null for an open-ended period.
        /// </summary>
        public DateTime EligibilityStartDate { get; set; }

        public DateTime? EligibilityEndDate { get; set; }

        public string PolicyNumber { get; set; }
    }
}
