/*
 * Message payload for changing a benefit coordinator case; it has no PatientId and does not
 * implement IPatientMessage.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes a benefit coordinator case; ID and CaseId read "patient
    /// </summary>
    [MessageDoc("For changing a Benefit Coordinator Case")]
    public class ChangeBenefitCoordinatorCase : IMessage
    {
        public string MessageId { get; set; }

        /// <summary>
        /// ID and CaseId are both strings, and the BenefitCoordinatorCase model uses the same two
        /// names.
        /// </summary>
        public string ID { get; set; }

        public string CaseId { get; set; }

        public string StatusId { get; set; }

        public string CompletedById { get; set; }

        public string CaseWorker { get; set; }

        /// <summary>
        /// Nullable, so a case can be changed without giving a completion date.
        /// </summary>
        public DateTime? DateCompleted { get; set; }

        public string CaseReason { get; set; }

        public string CaseNumber { get; set; }
    }
}
