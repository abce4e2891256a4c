/*
 * Holds one Medicaid coverage of a patient: the number, state, insured person and relationship,
 * plan, card filing and group coverage, plus its list of eligibility periods. Lookups such as
 * State, Sex and Relationship are object references, not codes.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A Medicaid coverage of a patient (MEDICAID_ELIGIBLE) with its eligibility periods.
    /// </summary>
    public class MedicaidEligible : Model<string>
    {
        public Insurer Insurer { get; set; }

        public string MedicaidNumber { get; set; }

        public State State { get; set; }

        public string MedicaidName { get; set; }

        public string InsuredName { get; set; }

        public Relationship RelationshipToInsured { get; set; }

        public Sex SexOfInsured { get; set; }

        public DateTime? DateOfLastUpdate { get; set; }

        public string RateCode { get; set; }

        public Insurer Plan { get; set; }

        public string PrimaryCareProvider { get; set; }

        public bool CardOnFile { get; set; }

        public DateTime? CardFilingDate { get; set; }

        public EmployerGroupInsurance GroupInsurance { get; set; }

        public DateTime? MedicaidDateOfBirth { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new object's Eligibilities is never null. The setter
        /// replaces the whole list, and assigning null makes the getter return null.
        /// </summary>
        private IList<MedicaidEligibility> eligibilities = new List<MedicaidEligibility>();

        public IList<MedicaidEligibility> Eligibilities
        {
            get { return eligibilities; }
            set { eligibilities = value; }
        }
    }
}
