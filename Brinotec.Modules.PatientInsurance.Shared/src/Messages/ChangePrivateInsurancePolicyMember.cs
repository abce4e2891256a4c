/*
 * Message payload for changing a patient's private insurance; its fields are those of
 * AddPolicyMemberToPrivateInsurance plus PrivateInsuranceId.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes a private insurance of a patient; PrivateInsuranceId reads "patient-n".
    /// </summary>
    [MessageDoc("For changing a Private Insurance")]
    public class ChangePrivateInsurancePolicyMember : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string PrivateInsuranceId { get; set; }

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
        /// CardOnFile reads false when omitted, and EligibilityStartDate is not nullable, so an
        /// omitted one becomes DateTime.MinValue; only EligibilityEndDate may be null.
        /// </summary>
        public bool CardOnFile { get; set; }

        public DateTime EligibilityStartDate { get; set; }

        public DateTime? EligibilityEndDate { get; set; }

        public string PolicyNumber { get; set; }
    }
}
