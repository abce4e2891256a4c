/*
 * Carries one insurance sequence entry that places a patient's coverage at a priority from an
 * effective date on.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Puts a coverage of a patient in a category sequence from an effective date on.
    /// </summary>
    [MessageDoc("For adding an Insurance Sequence entry")]
    public class AddCategorySequence : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string InsurerId { get; set; }

        public string CategoryId { get; set; }

        public DateTime EffectiveDateOfPriority { get; set; }

        /// <summary>
        /// The eligibility bounds are optional, while the effective date and the entry timestamp
        /// are required by type.
        /// </summary>
        public DateTime? EligStartDate { get; set; }

        public DateTime? EligEndDate { get; set; }

        /// <summary>
        /// A plain int, so a priority left unset arrives as 0.
        /// </summary>
        public int Priority { get; set; }

        public string CovergaeType { get; set; }

        public string PolicyNumber { get; set; }

        public string PolicyHolder { get; set; }

        public string PlanId { get; set; }

        public string RecordPtr { get; set; }

        public bool DeletePrevious { get; set; }

        public DateTime DateTimeOfEntry { get; set; }
    }
}
