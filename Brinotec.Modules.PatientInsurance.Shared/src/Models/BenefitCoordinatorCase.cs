/*
 * Model of a benefit coordinator case with its assignment, status and completion fields and a list
 * of case applications.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A benefit coordinator case of a patient (AG_BENEFIT_COORDINATOR_CASES_VIEW). ID and CaseId read
    /// "patient||n".
    /// </summary>
    public class BenefitCoordinatorCase : Model<string>
    {
        public string CaseId { get; set; }

        /// <summary>
        /// PatientId and AssignedToId hold the raw string ids next to the Patient and AssignedTo
        /// objects, and nothing in this class keeps each pair in step.
        /// </summary>
        public string PatientId { get; set; }

        public string AssignedToId { get; set; }

        public Patient Patient { get; set; }

        /// <summary>
        /// DateAssigned is not nullable, while DateCompleted may be null.
        /// </summary>
        public DateTime DateAssigned { get; set; }

        public Person AssignedTo { get; set; }

        public string UserInitial { get; set; }

        public Person AssignedBy { get; set; }

        public string CaseNumber { get; set; }

        public CaseType CaseType { get; set; }

        public Status Status { get; set; }

        public string CaseWorker { get; set; }

        public Person CompletedBy { get; set; }

        public DateTime? DateCompleted { get; set; }

        public string CaseReason { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new case never has a null CaseApplications; assigning
        /// through the setter replaces the list and can set it to null.
        /// </summary>
        private IList<CaseApplication> caseApplications = new List<CaseApplication>();

        public IList<CaseApplication> CaseApplications
        {
            get { return caseApplications; }
            set { caseApplications = value; }
        }
    }
}
