/*
 * Carries a new benefit coordinator case and its applications as one patient message.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Opens a benefit coordinator case of a patient, with the applications obtained for it.
    /// </summary>
    [MessageDoc("For adding a Benefit Coordinator Case")]
    public class AddBenefitCoordinatorCase : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string AssignedToId { get; set; }

        public string AssignedById { get; set; }

        public string CompletedById { get; set; }

        public string CaseTypeId { get; set; }

        public string StatusId { get; set; }

        public string CaseWorker { get; set; }

        public string CaseReason { get; set; }

        public string CaseNumber { get; set; }

        /// <summary>
        /// DateAssigned is required by type and falls back to DateTime.MinValue when unset, while
        /// DateCompleted may stay null.
        /// </summary>
        public DateTime DateAssigned { get; set; }

        public DateTime? DateCompleted { get; set; }

        /// <summary>
        /// Each entry is a full AddCaseApplication message; the list is null unless the sender sets
        /// it.
        /// </summary>
        public List<AddCaseApplication> Applications { get; set; }
    }
}
