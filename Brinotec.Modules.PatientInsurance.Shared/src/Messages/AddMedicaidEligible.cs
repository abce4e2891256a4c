/*
 * Carries a patient's Medicaid coverage together with its list of AddMedicaidEligibility periods
 * in one message.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds a Medicaid coverage of a patient with its eligibility periods.
    /// </summary>
    [MessageDoc("For adding Medicaid")]
    public class AddMedicaidEligible : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        /// <summary>
        /// Insurer and plan are long? keys, whereas the other references are string IDs.
        /// </summary>
        public long? InsurerId { get; set; }

        public long? PlanId { get; set; }

        public string GroupInsuranceId { get; set; }

        public string SexOfInsuredId { get; set; }

        public string RelationshipToInsuredId { get; set; }

        public string StateId { get; set; }

        /// <summary>
        /// CardOnFile is a plain bool that defaults to false; CardFilingDate is separate and may be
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

        /// <summary>
        /// Null unless the sender supplies the list.
        /// </summary>
        public List<AddMedicaidEligibility> Eligibilities { get; set; }
    }
}
