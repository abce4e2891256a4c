/*
 * Message payload for changing Medicaid coverage, picked by MedicaidId; it has no PatientId and
 * does not implement IPatientMessage.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes a Medicaid coverage; MedicaidId is its IEN.
    /// </summary>
    [MessageDoc("For changing Medicaid")]
    public class ChangeMedicaidEligible : IMessage
    {
        public string MessageId { get; set; }

        public string MedicaidId { get; set; }

        /// <summary>
        /// InsurerId and PlanId are nullable longs; every other reference here is a string.
        /// </summary>
        public long? InsurerId { get; set; }

        public long? PlanId { get; set; }

        public string GroupInsuranceId { get; set; }

        public string SexOfInsuredId { get; set; }

        public string RelationshipToInsuredId { get; set; }

        public string StateId { get; set; }

        /// <summary>
        /// CardOnFile is a plain bool and reads false when omitted, while CardFilingDate may be
        /// null.
        /// </summary>
        public bool CardOnFile { get; set; }

        public DateTime? CardFilingDate { get; set; }

        public string InsuredName { get; set; }

        public DateTime? MedicaidDateOfBirth { get; set; }

        public string MedicaidName { get; set; }

        public string MedicaidNumber { get; set; }

        public string PrimaryCareProvider { get; set; }

        public string RateCode { get; set; }
    }
}
