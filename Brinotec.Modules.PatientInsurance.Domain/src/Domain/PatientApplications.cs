/*
 * Groups the applications obtained for one application patient. AddDateApplicationObtained builds
 * each ApplicationObtained and, when a submitter is given, also records its first submission.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PatientApplications : AggregateRoot<long>
    {
        public PatientApplications()
        {
            DateApplicationObtained = new List<ApplicationObtained>();
        }
        
        [UsedImplicitly]
        public virtual ApplicationPatient Patient { get; set; }
        

        public virtual IList<ApplicationObtained> DateApplicationObtained { get; set; }
        
        public virtual void AddDateApplicationObtained(
            System.DateTime dateApplicationObtained,
            string personReceivingApplicationId,
            Person personReceivingApp,
            PatientApplicationType applicationType, 
            Person submittedBy,
            IPatientInsurance patientInsurance, 
            System.DateTime dateApplicationSubmitted, 
            string reasonForSubmission, 
            ApplicationSubmittedVia submittedVia,
            int benefitCoordinatorCase)
        {
            if (DateApplicationObtained == null)
            {
                DateApplicationObtained = new List<ApplicationObtained>();
            }

            var applicationObtained = new ApplicationObtained();
            
          

            // The new entry is added to the list before its fields are filled. Since it is the
            // same object, every assignment below still shows up in the list.
            DateApplicationObtained.Add(applicationObtained);

            applicationObtained.PatientApplications = this;
            applicationObtained.DateApplicationObtained = dateApplicationObtained;
            applicationObtained.ApplicationType = applicationType;
            applicationObtained.PersonReceivingApplication = personReceivingApp; 
            // The starting status comes from the IPatientInsurance service, so patientInsurance
            // must not be null.
            applicationObtained.OverallStatusOfApplication = patientInsurance.DefaultOverallStatus();

            applicationObtained.BenefitCoordinatorCase = benefitCoordinatorCase;

            // With a null submittedBy, no submission is recorded, and the submission date, reason
            // and channel arguments are ignored.
            if (submittedBy != null)
            {
                applicationObtained.AddSubmissionDates(submittedBy, dateApplicationSubmitted, submittedVia, reasonForSubmission);
            }
        }
    }
}
