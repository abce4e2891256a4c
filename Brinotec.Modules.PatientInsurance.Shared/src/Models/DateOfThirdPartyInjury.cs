/*
 * Model of an injury a third party is liable for. Its fields match AddThirdPartyLiability and
 * ChangeThirdPartyLiability, except that the insurer and the group insurance are held as objects
 * rather than ids.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// An injury a third party is liable for (DATE_OF_INJURY_9000041C9000041_0101). ID reads "patient-n".
    /// </summary>
    public class DateOfThirdPartyInjury : Model<string>
    {
        /// <summary>
        /// Every date in the model is nullable, so any of them may be absent.
        /// </summary>
        public DateTime? DateOfInjury { get; set; }

        public Insurer Insurer { get; set; }

        public string PolicyNumber { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public DateTime? EndingDate { get; set; }

        /// <summary>
        /// An EmployerGroupInsurance object, where the messages hold the string GroupInsuranceId.
        /// </summary>
        public EmployerGroupInsurance GroupInsurance { get; set; }

        public string ResponsiblePartyName { get; set; }

        public string ResponsiblePartySsn { get; set; }

        public string PatientsAttorney { get; set; }

        public string CauseOfInjury { get; set; }

        public string DescriptionOfInjury { get; set; }

        public string Notes { get; set; }

        public string ClaimNumber { get; set; }

        public DateTime? DateLastWorked { get; set; }

        public DateTime? DisabilityStartDate { get; set; }

        public DateTime? DisabilityEndDate { get; set; }

        public DateTime? WorkReturnAuthDate { get; set; }

        public string ContactInfo { get; set; }
    }
}
