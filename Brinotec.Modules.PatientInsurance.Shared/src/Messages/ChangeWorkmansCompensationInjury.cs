/*
 * Message payload for changing a workers' compensation injury, picked by WorkmansCompId; its
 * properties match AddWorkmansCompensationInjury by name and type.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes a workers' compensation injury.
    /// </summary>
    [MessageDoc("For changing a Workmans Compensation")]
    public class ChangeWorkmansCompensationInjury : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string WorkmansCompId { get; set; }

        public long? InsurerId { get; set; }

        public string PatientsEmployerId { get; set; }

        public string GroupInsuranceId { get; set; }

        public string ClaimStatusId { get; set; }

        /// <summary>
        /// ClaimFiled reads false when omitted, whereas a missing ClaimNumber stays null.
        /// </summary>
        public bool ClaimFiled { get; set; }

        public string ClaimNumber { get; set; }

        public string ContactInfo { get; set; }

        /// <summary>
        /// Every date is nullable, and the class sets no order between the disability start and end
        /// dates or between the effective and expiration dates.
        /// </summary>
        public DateTime? DateLastWorked { get; set; }

        public DateTime? DateOfInjury { get; set; }

        public string DescOfInjury { get; set; }

        public DateTime? DisabilityEndDate { get; set; }

        public DateTime? DisabilityStartDate { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public string Notes { get; set; }

        public string PatientsAttorney { get; set; }

        public string TypeOfAccident { get; set; }

        public DateTime? WorkReturnAuthDate { get; set; }
    }
}
