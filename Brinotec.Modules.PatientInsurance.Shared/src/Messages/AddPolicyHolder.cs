/*
 * Message payload for adding a policy holder: a flat set of settable properties with no logic,
 * tagged by MessageDoc and marked IPatientMessage, with the patient given by PatientId.
 * ChangePolicyHolder carries the same fields plus PolicyHolderId.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds a holder of a private insurance policy.
    /// </summary>
    [MessageDoc("For adding a Policy Holder")]
    public class AddPolicyHolder : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        /// <summary>
        /// Insurer and coverage type are nullable longs, while the other references, such as
        /// GroupId, SexId and StateId, are strings; null means the value was not given.
        /// </summary>
        public long? InsurerId { get; set; }

        public string GroupId { get; set; }

        public string SexId { get; set; }

        public string StateId { get; set; }

        public string EmploymentStatusId { get; set; }

        public string EmployerId { get; set; }

        public string PolicyHolderName { get; set; }

        public string PolicyNumber { get; set; }

        public string Street { get; set; }

        public string City { get; set; }

        public string Zip { get; set; }

        public string HolderPhoneNumber { get; set; }

        public string CardName { get; set; }

        public long? CoverageTypeId { get; set; }

        /// <summary>
        /// Both period dates are nullable, so either end of the policy period may be left open, and
        /// nothing here checks that EffectiveDate comes before ExpirationDate.
        /// </summary>
        public DateTime? EffectiveDate { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public DateTime? DateOfBirth { get; set; }
    }
}
