using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A coverage of a patient (AG_ALTERNATE_RESOURCE_VIEW): Medicare, railroad, Medicaid, private
    /// insurance, and so on, with its eligibility periods. ID reads "patient-n:insurer".
    /// </summary>
    public class AlternateResource : Model<string>
    {
        /// <summary>
        /// The patient's IEN.
        /// </summary>
        public string Patient { get; set; }

        public Insurer Insurer { get; set; }

        /// <summary>
        /// "MEDICARE", "RAIL ROAD", "PRIVATE", ...
        /// </summary>
        public string Type { get; set; }

        public string PolicyNumber { get; set; }

        private IList<ResourceEligibility> eligibilities = new List<ResourceEligibility>();

        public IList<ResourceEligibility> Eligibilities
        {
            get { return eligibilities; }
            set { eligibilities = value; }
        }

        /// <summary>
        /// Active while one of its periods has no end date or ends in the future.
        /// </summary>
        public bool Active
        {
            get { return Eligibilities.Any(x => !x.EndDate.HasValue || x.EndDate.Value > DateTime.Now); }
        }

        /// <summary>
        /// "Active" or "Inactive", as the client groups and filters the list.
        /// </summary>
        public string Status
        {
            get { return Active ? "Active" : "Inactive"; }
        }
    }
}
