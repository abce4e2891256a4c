/*
 * Model of one application submission together with its history of status dates.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// One submission of a patient application (DATE_APPLICATION_SUBMITTED).
    /// </summary>
    public class ApplicationSubmitted : Model<string>
    {
        /// <summary>
        /// The submission messages hold SubmittedById and ApplicationSubmittedViaId as strings;
        /// here the same two fields are objects.
        /// </summary>
        public DateTime DateApplicationSubmitted { get; set; }

        public ApplicationSubmittedVia ApplicationSubmittedVia { get; set; }

        public Person SubmittedBy { get; set; }

        public string ReasonForSubmission { get; set; }

        /// <summary>
        /// Starts as an empty list, so StatusDate is never null on a new instance. The setter
        /// accepts any value, null included, and replaces the list instead of copying items into
        /// it.
        /// </summary>
        private IList<ApplicationStatusDate> statusDate = new List<ApplicationStatusDate>();

        public IList<ApplicationStatusDate> StatusDate
        {
            get { return statusDate; }
            set { statusDate = value; }
        }
    }
}
