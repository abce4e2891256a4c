using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A private insurance of a patient (INSURER_9000006C9000006_11). ID reads "patient-n".
    /// </summary>
    public class PatientPrivateInsurer : Model<string>
    {
        public Patient Patient { get; set; }

        public Insurer Insurer { get; set; }

        public CoverageType Coverage { get; set; }

        public Relationship RelationshipToInsured { get; set; }

        public DateTime EligibilityStartDate { get; set; }

        public DateTime? EligibilityEndDate { get; set; }

        public string InsuredName { get; set; }

        public PolicyHolder PolicyHolder { get; set; }

        public string PrimaryCareProvider { get; set; }

        public string PolicyNumber { get; set; }

        public bool CardOnFile { get; set; }

        public DateTime? CardFilingDate { get; set; }

        public string MemberNumber { get; set; }

        public string PersonCode { get; set; }

        /// <summary>
        /// Not stored: the IEN of the patient the client adds as a member.
        /// </summary>
        public string PatientKey { get; set; }

        /// <summary>
        /// Not stored: the name of the patient the client adds as a member.
        /// </summary>
        public string PatientName { get; set; }

        /// <summary>
        /// Active until its eligibility has ended.
        /// </summary>
        public bool Active
        {
            get { return !EligibilityEndDate.HasValue || EligibilityEndDate.Value > DateTime.Now; }
        }
    }
}
