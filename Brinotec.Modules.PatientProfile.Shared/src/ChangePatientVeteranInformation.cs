/*
 * Carries a request to change a patient's veteran information as plain settable properties with no
 * logic of its own.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    /// <summary>
    /// A message for handling the updating of patient veteran information
    /// </summary>
    [MessageDoc("For Modifying Patient's Veteran Info")]
    public class ChangePatientVeteranInformation : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }
        public string PatientId { get; set; }
        /// <summary>
        /// IsVeteran and ValidVaCard are nullable, so they can hold null as a third state.
        /// ServiceConnected is a plain bool and is false when unset.
        /// </summary>
        public bool? IsVeteran { get; set; }
        public string ClaimNumber { get; set; }
        public bool ServiceConnected { get; set; }
        public string VietnamServiceIndicatedId { get; set; }
        public string ServiceBranchId { get; set; }
        /// <summary>
        /// The dates are nullable, so a date that is left out stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? ServiceEntryDate { get; set; }
        public DateTime? ServiceSeparationDate { get; set; }
        public string DescriptionOfVaDisability { get; set; }
        public bool? ValidVaCard { get; set; }
        public DateTime? DateVaCardCopyObtained { get; set; }
    }
}
