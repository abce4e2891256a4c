/*
 * Holds the railroad retirement coverage of a patient: the number with its prefix and beneficiary
 * references, the card copy date, the primary care provider and a list of RailroadEligibility
 * periods.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// The railroad retirement coverage of a patient (RAILROAD_ELIGIBLE), keyed by the patient's IEN, with
    /// its eligibility periods.
    /// </summary>
    public class RailroadEligible : Model<string>
    {
        public Insurer Insurer { get; set; }

        public string RailroadNumber { get; set; }

        public RailroadPrefix Prefix { get; set; }

        public RailroadBeneficiary Beneficiary { get; set; }

        public string PrimaryCareProvider { get; set; }

        /// <summary>
        /// Nullable, so null records an unanswered question rather than false.
        /// </summary>
        public bool? RailroadCardCopyOnFile { get; set; }

        public DateTime? DateRailroadCcWasObtained { get; set; }

        public string RailroadName { get; set; }

        public DateTime? RailroadDateOfBirth { get; set; }

        public DateTime? DateOfLastUpdate { get; set; }

        /// <summary>
        /// Initialised empty, so a new object's Eligibilities is never null; the setter replaces
        /// the list and accepts null.
        /// </summary>
        private IList<RailroadEligibility> eligibilities = new List<RailroadEligibility>();

        public IList<RailroadEligibility> Eligibilities
        {
            get { return eligibilities; }
            set { eligibilities = value; }
        }
    }
}
