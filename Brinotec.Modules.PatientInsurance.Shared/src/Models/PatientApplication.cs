using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// An application obtained for a patient (AG_PATIENT_APPLICATIONS_VIEW) with its submissions.
    /// </summary>
    public class PatientApplication : Model<string>
    {
        public Patient Patient { get; set; }

        public DateTime DateApplicationObtained { get; set; }

        public PatientApplicationType ApplicationType { get; set; }

        public Person PersonReceivingApplication { get; set; }

        public OverallStatusOfApplication OverallStatusOfApplication { get; set; }

        private IList<ApplicationSubmitted> dateApplicationSubmitted = new List<ApplicationSubmitted>();

        public IList<ApplicationSubmitted> DateApplicationSubmitted
        {
            get { return dateApplicationSubmitted; }
            set { dateApplicationSubmitted = value; }
        }

        /// <summary>
        /// Not stored: the submission shown.
        /// </summary>
        public ApplicationSubmitted ApplicationSubmitted { get; set; }

        /// <summary>
        /// Not stored: the status shown.
        /// </summary>
        public ApplicationStatus SubmissionStatus { get; set; }

        /// <summary>
        /// Not stored: the reason shown.
        /// </summary>
        public string SubmissionReason { get; set; }
    }
}
