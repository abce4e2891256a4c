using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// An application obtained for a benefit coordinator case (AG_PATIENT_APPLICATIONS_VIEW), with its
    /// newest submission.
    /// </summary>
    public class CaseApplication : Model<string>
    {
        public string CaseId { get; set; }

        public DateTime DateApplicationObtained { get; set; }

        public PatientApplicationType ApplicationType { get; set; }

        public Person PersonReceivingApplication { get; set; }

        public OverallStatusOfApplication OverallStatusOfApplication { get; set; }

        public DateTime? DateApplicationSubmitted { get; set; }

        public ApplicationSubmittedVia ApplicationSubmittedVia { get; set; }

        public Person SubmittedBy { get; set; }

        public string ReasonForSubmission { get; set; }

        /// <summary>
        /// Set by the client while the status of the application is being changed.
        /// </summary>
        public bool IsChangeStatus { get; set; }

        /// <summary>
        /// The date of a status change the client is about to send.
        /// </summary>
        public DateTime? StatusDate { get; set; }

        /// <summary>
        /// Set by the client.
        /// </summary>
        public bool CanChangeStatus { get; set; }
    }
}
