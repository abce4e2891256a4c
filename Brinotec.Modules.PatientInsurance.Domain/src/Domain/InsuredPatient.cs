/*
 * Keeps a patient's insurance paperwork: the medical release dates, dated assignment of benefits
 * and release of information entries, and MSP survey records. The two Add...Date methods also
 * stamp who made the change and when. UpdatedOn writes to two backing values at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class InsuredPatient : AggregateRoot<string>
    {
        /// <summary>
        /// Backing field for UpdatedOn, kept alongside RegistrationUpdatedOn.
        /// </summary>
        DateTime updatedOn;
        public virtual string Name { get; set; }

        public virtual DateTime MedReleaseDate { get; set; }

        public virtual DateTime? MedReleaseRevokedDate { get; set; }

        /// <summary>
        /// MspSurveys is created here along with the other lists, so AddMspSurvey and ChangeMspSurvey
        /// can be used before it is loaded.
        /// </summary>
        public InsuredPatient()
        {
            MspSurveys = new List<PatientMspSurvey>();

            AssignmentOfBenefits = new List<AobDateEntry>();

            ReleaseOfInformation = new List<RoiDateEntry>();

        }

        public virtual void UpdateReleaseDate(DateTime medReleaseDate)
        {
            MedReleaseDate = medReleaseDate;
        }

        public virtual IList<PatientMspSurvey> MspSurveys { get; set; }

        public virtual IList<AobDateEntry> AssignmentOfBenefits { get; set; }

        public virtual IList<RoiDateEntry> ReleaseOfInformation { get; set; }

        /// <summary>
        /// Stamps LastUpdatedBy and UpdatedOn with the local current time before appending, so the
        /// stamp changes even if the entry repeats an earlier date.
        /// </summary>
        public virtual void AddAssignmentOfBenefitsDate(Person updatedBy, DateTime value)
        {
            LastUpdatedBy = updatedBy;
            UpdatedOn = DateTime.Now;
            if (AssignmentOfBenefits == null)
            {
                AssignmentOfBenefits = new List<AobDateEntry>();
            }
            this.AssignmentOfBenefits.Add(new AobDateEntry { Patient = this, AssignBenefitsObtainedDate = value });
        }

        public virtual void AddReleaseOfInformationDate(Person updatedBy, DateTime value)
        {
            LastUpdatedBy = updatedBy;
            UpdatedOn = DateTime.Now;
            if (ReleaseOfInformation == null)
            {
                ReleaseOfInformation = new List<RoiDateEntry>();
            }
            
            this.ReleaseOfInformation.Add(new RoiDateEntry { Patient = this, ReleaseOfInformationDate = value });
        }

        /// <summary>
        /// Appends a new survey with no duplicate check. Its Patient is a new Patient object built
        /// from this aggregate's Id and Name, not a shared reference.
        /// </summary>
        public virtual void AddMspSurvey(string messageId, DateTime dateSurveyGiven, bool isMspPatient,
           MedicareSecondaryReason medicareSecondaryReason, Person whoCompletedTheForm, DateTime? signatureDate)
        {

            var mspSurvey = new PatientMspSurvey
            {
                DateSurveyGiven = dateSurveyGiven,
                IsMspPatient = isMspPatient,
                MedicareSecondaryReason = medicareSecondaryReason,
                WhoCompletedTheForm = whoCompletedTheForm,
                Patient = new Patient { ID = Id, Name = Name },
                SignatureDate = signatureDate
            };

            MspSurveys.Add(mspSurvey);
        }

        public virtual void ChangeMspSurvey(string messageId, long surveyId, DateTime dateSurveyGiven, bool isMspPatient,
            MedicareSecondaryReason medicareSecondaryReason, Person whoCompletedTheForm, DateTime? signatureDate)
        {
            // Looks up the survey by its Id. When nothing matches, existingSurvey is null, IndexOf
            // returns -1, and the condition below skips the update, so an unknown surveyId is
            // ignored.
            var existingSurvey = MspSurveys.FirstOrDefault(x => x.Id == surveyId);
            var index = this.MspSurveys.IndexOf(existingSurvey);
            if (existingSurvey != null && index >= 0 && index < MspSurveys.Count)
            {
                MspSurveys[index].DateSurveyGiven = dateSurveyGiven;
                MspSurveys[index].IsMspPatient = isMspPatient;
                MspSurveys[index].MedicareSecondaryReason = medicareSecondaryReason;
                MspSurveys[index].WhoCompletedTheForm = whoCompletedTheForm;
                // Patient is replaced with a fresh object built from the current Id and Name on
                // every change, which picks up a renamed patient.
                MspSurveys[index].Patient = new Patient { ID = Id, Name = Name };
                MspSurveys[index].SignatureDate = signatureDate;
            }
        }

        public virtual Person LastUpdatedBy { get; set; }

        public virtual DateTime UpdatedOn
        {
            get { return updatedOn; }
            // Writes the same value to both updatedOn and RegistrationUpdatedOn, so the two cannot
            // drift apart through this setter.
            set { updatedOn = RegistrationUpdatedOn = value; }
        }
        protected virtual DateTime RegistrationUpdatedOn { get; set; }
    }
}
