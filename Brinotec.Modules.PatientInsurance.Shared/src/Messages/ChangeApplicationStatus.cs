/*
 * Message payload that sets a status on an application submission. It repeats the submission
 * fields of SubmitCaseApplication and adds StatusId and StatusDate.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Gives an application's newest submission a status; ParentId is the application's id.
    /// </summary>
    [MessageDoc("For changing the status of a Patient Application")]
    public class ChangeApplicationStatus : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string ParentId { get; set; }

        public string StatusId { get; set; }

        /// <summary>
        /// StatusDate and DateApplicationSubmitted are both non-nullable, so each defaults to
        /// DateTime.MinValue when omitted.
        /// </summary>
        public DateTime StatusDate { get; set; }

        public string SubmittedById { get; set; }

        public string ApplicationSubmittedViaId { get; set; }

        public DateTime DateApplicationSubmitted { get; set; }

        public string ReasonForSubmission { get; set; }
    }
}
