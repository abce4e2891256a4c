/*
 * Models one obtained patient application: when it was obtained, its type, who received it, its
 * overall status, a benefit coordinator case number and a list of submission records. Submission
 * records are created only through the two methods here, and each new record is given a back
 * reference to this application. GetLatestSubmission reads the same list that AddSubmissionDates
 * appends to, so any submission added earlier decides what it returns.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using System.Linq;
using JetBrains.Annotations;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class ApplicationObtained : AggregateRoot<string>
    {
        public ApplicationObtained()
        {
            SubmissionDates = new List<ApplicationSubmittedDate>();
        }

        public virtual PatientApplications PatientApplications { get; [UsedImplicitly] set; }

        public virtual DateTime DateApplicationObtained { get; set; }

        public virtual PatientApplicationType ApplicationType { get; set; }

        public virtual Person PersonReceivingApplication { get; set; }

       public virtual OverallStatusOfApplication OverallStatusOfApplication { get; set; }

        public virtual IList<ApplicationSubmittedDate> SubmissionDates { get; set; }
        public virtual int BenefitCoordinatorCase { get; set; }

        /// <summary>
        /// Creates the list if it is null, then appends a new submission record without checking
        /// for duplicates, so two calls with the same arguments store two entries.
        /// </summary>
        public virtual void AddSubmissionDates(Person submittedBy, DateTime dateApplicationSubmitted,
            ApplicationSubmittedVia submittedVia, string reasonForSubmission)
        {
            if (SubmissionDates == null)
            {
                SubmissionDates = new List<ApplicationSubmittedDate>();
            }

            var appSubmittedDate = new ApplicationSubmittedDate
            {
                SubmittedBy = submittedBy,
                DateApplicationSubmitted = dateApplicationSubmitted,
                ApplicationSubmittedVia = submittedVia,
                ReasonForSubmission = reasonForSubmission,
                ApplicationObtained = this
            };

            SubmissionDates.Add(appSubmittedDate);
        }

        public virtual ApplicationSubmittedDate GetLatestSubmission(Person person)
        {
            // Picks the entry with the greatest DateApplicationSubmitted. OrderByDescending is
            // stable, so when two entries share that date the one earlier in the list wins.
            var latest = SubmissionDates.OrderByDescending(x => x.DateApplicationSubmitted).FirstOrDefault();
            // When the list is empty, a record dated today and submitted by the given person is
            // created and stored. Calling this getter therefore changes the list, and a second
            // call returns that same record.
            if (latest == null)
            {
                latest = new ApplicationSubmittedDate()
                {
                    ApplicationObtained = this,
                    DateApplicationSubmitted = DateTime.Today,
                    SubmittedBy = person
                };
                SubmissionDates.Add(latest);
            }
            return latest;
        }
    }
}
