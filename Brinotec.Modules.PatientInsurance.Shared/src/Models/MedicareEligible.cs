/*
 * Holds the Medicare coverage of a patient: the number with its suffix and beneficiary references,
 * the card copy and signature dates, and a list of MedicareEligibility periods.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// The Medicare coverage of a patient (MEDICARE_ELIGIBLE), keyed by the patient's IEN, with its
    /// eligibility periods.
    /// </summary>
    public class MedicareEligible : Model<string>
    {
        public Insurer Insurer { get; set; }

        public string MedicareNumber { get; set; }

        public MedicareSuffix Suffix { get; set; }

        public MedicareBeneficiary Beneficiary { get; set; }

        public string PrimaryCareProvider { get; set; }

        /// <summary>
        /// Nullable, unlike the card flag of the Medicaid record, so null marks an unanswered
        /// question as distinct from false.
        /// </summary>
        public bool? MedicareCardCopyOnFile { get; set; }

        public DateTime? DateMedicareCcWasObtained { get; set; }

        public string MedicareName { get; set; }

        public DateTime? MedicareDateOfBirth { get; set; }

        public DateTime? DateOfLastUpdate { get; set; }

        public DateTime? MgrSigObtained { get; set; }

        public DateTime? MedReleaseDate { get; set; }

        /// <summary>
        /// Initialised empty, so Eligibilities is never null on a new object; the setter replaces
        /// the list outright.
        /// </summary>
        private IList<MedicareEligibility> eligibilities = new List<MedicareEligibility>();

        public IList<MedicareEligibility> Eligibilities
        {
            get { return eligibilities; }
            set { eligibilities = value; }
        }
    }
}
