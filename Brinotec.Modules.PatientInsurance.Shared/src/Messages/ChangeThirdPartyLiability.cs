/*
 * Message payload for changing an injury a third party is liable for, picked by
 * ThirdPartyLiabilityId; its properties match AddThirdPartyLiability by name and type.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes an injury a third party is liable for.
    /// </summary>
    [MessageDoc("For changing a Third Party Liability")]
    public class ChangeThirdPartyLiability : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string ThirdPartyLiabilityId { get; set; }

        /// <summary>
        /// InsurerId is a nullable long and GroupInsuranceId is a string; in their places the
        /// DateOfThirdPartyInjury model holds Insurer and EmployerGroupInsurance objects.
        /// </summary>
        public long? InsurerId { get; set; }

        public string GroupInsuranceId { get; set; }

        public DateTime? DateOfInjury { get; set; }

        public string PolicyNumber { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public DateTime? EndingDate { get; set; }

        public string ResponsiblePartyName { get; set; }

        /// <summary>
        /// Free text; this class enforces no format on it.
        /// </summary>
        public string ResponsiblePartySsn { get; set; }

        public string PatientsAttorney { get; set; }

        public string CauseOfInjury { get; set; }

        public string DescriptionOfInjury { get; set; }

        public string Notes { get; set; }

        public string ClaimNumber { get; set; }

        /// <summary>
        /// All dates are nullable, so any of them may be omitted, and the class relates none of
        /// them to another.
        /// </summary>
        public DateTime? DateLastWorked { get; set; }

        public DateTime? DisabilityStartDate { get; set; }

        public DateTime? DisabilityEndDate { get; set; }

        public DateTime? WorkReturnAuthDate { get; set; }

        public string ContactInfo { get; set; }
    }
}
