/*
 * Records one submission of an obtained application: when and how it was sent, why, and by whom,
 * plus a growing list of dated status entries. New entries go through AddStatusDate. That method
 * resolves the status id through the patient insurance service and links each entry back to this
 * submission.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class ApplicationSubmittedDate:AggregateRoot<string> 
    {
        public ApplicationSubmittedDate()
        {
            StatusDate = new List<SubmissionStatusDate>();
        }

        public virtual ApplicationObtained ApplicationObtained { get; set; }
        public virtual DateTime DateApplicationSubmitted { get; set; }
        public virtual ApplicationSubmittedVia ApplicationSubmittedVia { get; set; }
        public virtual string ReasonForSubmission { get; set; }
        public virtual Person SubmittedBy { get; set; }
        public virtual IList<SubmissionStatusDate> StatusDate { get; set; } 

        public virtual void AddStatusDate(DateTime statusDate, string statusId, IPatientInsurance patientInsurance)
        {
            // The constructor creates the list, but the setter is public and can replace it with
            // null, so the list is made again before adding.
            if (StatusDate == null) StatusDate = new List<SubmissionStatusDate>();
            // Each entry points back to this submission and takes whatever status object
            // GetApplicationStatus returns for the given id.
            var newStatusDate = new SubmissionStatusDate { ApplicationSubmittedDate = this, StatusDate = statusDate, Status = patientInsurance.GetApplicationStatus(statusId) };
            StatusDate.Add(newStatusDate);
        }
    }

    
}
