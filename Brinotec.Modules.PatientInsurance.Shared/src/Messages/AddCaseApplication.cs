/*
 * Carries one application record for a patient; it is also the element type of
 * AddBenefitCoordinatorCase.Applications.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Records an application obtained for a patient and its first submission.
    /// </summary>
    [MessageDoc("For adding a Patient Application")]
    public class AddCaseApplication : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string PersonReceivingApplicationId { get; set; }

        public string SubmittedById { get; set; }

        public string ApplicationTypeId { get; set; }

        public string ApplicationSubmittedViaId { get; set; }

        /// <summary>
        /// Both dates are non-nullable and fall back to DateTime.MinValue when not set.
        /// </summary>
        public DateTime DateApplicationObtained { get; set; }

        public DateTime DateApplicationSubmitted { get; set; }

        public string ReasonForSubmission { get; set; }

        /// <summary>
        /// This is an int, unlike the string IDs in this type, so an unset value reads 0.
        /// </summary>
        public int BenefitCoordinatorCase { get; set; }
    }
}
