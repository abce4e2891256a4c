/*
 * Carries a private insurance where the patient holds the policy, with coverage, card,
 * eligibility, employment and holder address details in one patient message.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds a private insurance of a patient who holds the policy himself.
    /// </summary>
    [MessageDoc("For adding a Patient as Policy Holder")]
    public class AddPatientAsPolicyHolder : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string PrivateInsuranceId { get; set; }

        /// <summary>
        /// Insurer and coverage are long? keys; the other references, including PrivateInsuranceId,
        /// are string IDs.
        /// </summary>
        public long? InsurerId { get; set; }

        public string RelationshipToInsuredId { get; set; }

        public long? CoverageId { get; set; }

        public string InsuredName { get; set; }

        public string MemberNumber { get; set; }

        public string PersonCode { get; set; }

        public string PrimaryCareProvider { get; set; }

        public DateTime? CardFilingDate { get; set; }

        /// <summary>
        /// CardOnFile defaults to false, while the filing date may be null.
        /// </summary>
        public bool CardOnFile { get; set; }

        /// <summary>
        /// The start date is required by type and becomes DateTime.MinValue if unset; the end date
        /// may be null.
        /// </summary>
        public DateTime EligibilityStartDate { get; set; }

        public DateTime? EligibilityEndDate { get; set; }

        public string PolicyNumber { get; set; }

        public string GroupId { get; set; }

        public string SexId { get; set; }

        public string StateId { get; set; }

        public string EmploymentStatusId { get; set; }

        public string EmployerId { get; set; }

        public string PolicyHolderName { get; set; }

        /// <summary>
        /// The address has no state field of its own; StateId above is the only state value in the
        /// message.
        /// </summary>
        public string Street { get; set; }

        public string City { get; set; }

        public string Zip { get; set; }

        public string HolderPhoneNumber { get; set; }

        public string CardName { get; set; }

        public DateTime? DateOfBirth { get; set; }
    }
}
