/*
 * Carries one Medicare eligibility period; it is the element type of
 * AddMedicareEligible.Eligibilities and can also be sent on its own.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds an eligibility period to a patient's Medicare; ParentId is the patient's IEN.
    /// </summary>
    [MessageDoc("For adding a Medicare Eligibility")]
    public class AddMedicareEligibility : IMessage
    {
        /// <summary>
        /// Unlike its parent message, it does not implement IPatientMessage and has no PatientId.
        /// </summary>
        public string MessageId { get; set; }

        public string ParentId { get; set; }

        public long? PlanId { get; set; }

        public string GroupInsuranceId { get; set; }

        public string GenderId { get; set; }

        public string CoverageType { get; set; }

        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// Both the start date and the end date are optional.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string IdNumber { get; set; }

        public string MedicareName { get; set; }

        public string PersonCode { get; set; }
    }
}
