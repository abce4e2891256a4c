/*
 * Message payload recording another submission of an application; ChangeApplicationStatus carries
 * the same fields plus a status.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Submits an application again; ParentId is the application's id.
    /// </summary>
    [MessageDoc("For submitting a Patient Application")]
    public class SubmitCaseApplication : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string ParentId { get; set; }

        public string SubmittedById { get; set; }

        public string ApplicationSubmittedViaId { get; set; }

        /// <summary>
        /// Not nullable, so an omitted submission date becomes DateTime.MinValue.
        /// </summary>
        public DateTime DateApplicationSubmitted { get; set; }

        public string ReasonForSubmission { get; set; }
    }
}
