/*
 * Holds one workers' compensation injury of a patient as plain settable properties: the injury,
 * work and disability dates, the insurer, employer and group coverage involved, and the state of
 * the claim. It computes and checks nothing, so callers fill and read each field on its own.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A workers' compensation injury (DATE_OF_WC_INJURY_9000042C9000042_11). ID reads "patient-n".
    /// </summary>
    public class DateOfWcInjury : Model<string>
    {
        public DateTime? DateOfInjury { get; set; }

        public Insurer Insurer { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public Employer PatientsEmployer { get; set; }

        public EmployerGroupInsurance GroupInsurance { get; set; }

        public string PatientsAttorney { get; set; }

        public string TypeOfAccident { get; set; }

        public string DescOfInjury { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// A plain bool, so a record that is never set reads false; nothing here ties ClaimNumber
        /// or ClaimStatus to it.
        /// </summary>
        public bool ClaimFiled { get; set; }

        public string ClaimNumber { get; set; }

        public ClaimStatus ClaimStatus { get; set; }

        public DateTime? DateLastWorked { get; set; }

        public DateTime? DisabilityStartDate { get; set; }

        public DateTime? DisabilityEndDate { get; set; }

        public DateTime? WorkReturnAuthDate { get; set; }

        public string ContactInfo { get; set; }
    }
}
