/*
 * Carries a patient's Medicare coverage and its AddMedicareEligibility periods as one patient
 * message.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds the Medicare coverage of a patient with its eligibility periods.
    /// </summary>
    [MessageDoc("For adding Medicare")]
    public class AddMedicareEligible : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public long? InsurerId { get; set; }

        public string SuffixId { get; set; }

        public string BeneficiaryId { get; set; }

        /// <summary>
        /// The card-copy flag is bool?, so it has a third, unset state beside yes and no.
        /// </summary>
        public bool? MedicareCardCopyOnFile { get; set; }

        public DateTime? DateMedicareCcWasObtained { get; set; }

        public string MedicareName { get; set; }

        public string MedicareNumber { get; set; }

        public string PrimaryCareProvider { get; set; }

        public DateTime? MedicareDateOfBirth { get; set; }

        public DateTime? MgrSigObtained { get; set; }

        /// <summary>
        /// This is the only non-nullable date in the message, so a release date left unset arrives
        /// as DateTime.MinValue.
        /// </summary>
        public DateTime MedReleaseDate { get; set; }

        public string MbiNumber { get; set; }

        /// <summary>
        /// Null unless the sender supplies the list.
        /// </summary>
        public List<AddMedicareEligibility> Eligibilities { get; set; }
    }
}
