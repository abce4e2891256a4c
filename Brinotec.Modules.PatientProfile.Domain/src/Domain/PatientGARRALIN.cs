/*
 * Gathers a patient's registration data: demographics, VA card and disability details, household
 * income, parents, eligibility, community and many dated history lists. The constructor starts
 * most lists empty and both parents as blank Parent objects, so callers can add to them at once.
 * NoticeOfPrivacyPractice, RestrictedHealthInformation and LegalDocuments stay null until
 * assigned. Two update times are kept: the UpdatedOn setter writes both its own field and the
 * protected RegistrationUpdatedOn, while UpdateTimeStamp writes only RegistrationUpdatedOn, so the
 * two can differ.
 */
using System;
using System.Collections.Generic;
using FluentDateTime;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PatientGARRALIN : Entity<long>
    {
        public PatientGARRALIN()
        {
            HealthRecords = new List<HealthRecord>();
            LanguagesEntries = new List<PatientLanguagesEntry>();
            LegalNames = new List<PatientLegalName>();
            MigrantWorkerQuestions = new List<MigrantWorkerQuestion>();
            HomelessStatusQuestions = new List<HomelessStatusQuestion>();
            PreviousCommunities = new List<PreviousCommunity>();
            InternectAccessQuestions = new List<InternectAccessQuestionDate>();
            EligibilityReasons = new List<EligibilityReason>();
            HealthRecords = new List<HealthRecord>();
            PreviousMailAddresses = new List<PreviousMailAddress>();
            PhrAccessHistory = new List<PhrAccessEntity>();
            PhrHandoutHistory = new List<PhrHandoutEntity>();
            Hospitalizations = new List<VHospitalization>();
            // Parents start as empty objects rather than null, so Father.Name or Mother.Name can
            // be read or set without a null check.
            Father = new Parent();
            Mother = new Parent();
        }        

        #region Object Properties
        public virtual Patient Patient { get; set; }
        public virtual Beneficiary DemographicsBeneficiary { get; set; }
        public virtual Employer DemographicsEmployer { get; set; }
        public virtual EmploymentStatus DemographicsEmploymentStatus { get; set; }
        public virtual string DescriptionOfVaDisability { get; set; }
        /// <summary>
        /// Nullable, so an unset value is kept apart from false.
        /// </summary>
        public virtual bool? ValidVaCard { get; set; }
        public virtual DateTime? DateVaCardCopyObtained { get; set; }
        public virtual DateTime? VaInfoUpdated { get; set; }
        public virtual Relationship EmergencyContactRelationToPatient { get; set; }
        public virtual Relationship NextOfKinRelationToPatient { get; set; }
        public virtual string OtherPhone { get; set; }
        public virtual string NonUsZipCode { get; set; }

        /// <summary>
        /// Protected, so code outside the class hierarchy cannot read it; within this class only
        /// the UpdatedOn setter and UpdateTimeStamp write it.
        /// </summary>
        protected virtual DateTime RegistrationUpdatedOn { get; set; }
        public virtual Person LastUpdatedBy { get; set; }
        public virtual DateTime EstablishedOn { get; set; }
        public virtual Person EstablishingUser { get; set; }
        /// <summary>
        /// Setting this also overwrites RegistrationUpdatedOn with the same value, keeping the two
        /// in step. Reading it returns only the private field, never RegistrationUpdatedOn.
        /// </summary>
        public virtual DateTime UpdatedOn
        {
            get
            {
                return updatedOn;
            }
            set
            {
                updatedOn = value;
                RegistrationUpdatedOn = value;
            }
        }

        public virtual double? TotalHouseholdIncome { get; set; }
        public virtual int? NumberInHousehold { get; set; }
        public virtual HouseholdIncomePeriod HouseholdIncomePeriod { get; set; }
        public virtual string EmailAddress { get; set; }
        public virtual string HomeLocation { get; set; }
        public virtual bool? SendGenericInformation { get; set; }
        public virtual DateTime? PrivacyAct { get; set; }
        public virtual PreferredReminderMethod PreferredReminderMethod { get; set; }
        public virtual Employer SpousesEmployer { get; set; }
        public virtual Parent Father { get; set; }
        public virtual Parent Mother { get; set; }
        public virtual Common.Models.PatientEligibility EligibilityStatus { get; set; }
        public virtual ReasonForNoSSN ReasonForNoSSN { get; set; }
        public virtual SSNVerificationStatus SsnVerificationStatus { get; set; }
        public virtual TribalMembership TribalMembership { get; set; }
        public virtual Community CurrentCommunity { get; set; }
        public virtual PatientResidence RxPatientResidence { get; set; }
        public virtual string CurrentCommunityText { get; set; }
        /// <summary>
        /// Non-nullable, so a patient with no recorded joining date holds DateTime's default value
        /// until it is set.
        /// </summary>
        public virtual DateTime CommunityJoiningDate { get; set; }
        public virtual PatientDeath Death { get; set; }
        /// <summary>
        /// These lists are read and replaced through their setters. Any that a caller sets to null
        /// stays null, and nothing here re-creates it.
        /// </summary>
        public virtual IList<HealthRecord> HealthRecords { get; set; }
        public virtual IList<PrivacyPractice> NoticeOfPrivacyPractice { get; set; }
        public virtual IList<InternectAccessQuestionDate> InternectAccessQuestions { get; set; }

        public virtual IList<EligibilityReason> EligibilityReasons { get; set; }
        public virtual IList<RestrictedHealthInformation> RestrictedHealthInformation { get; set; }
        public virtual IList<PatientLanguagesEntry> LanguagesEntries { get; set; }
        public virtual IList<MigrantWorkerQuestion> MigrantWorkerQuestions { get; set; }
        public virtual IList<HomelessStatusQuestion> HomelessStatusQuestions { get; set; }
        public virtual IList<PatientLegalDocuments> LegalDocuments { get; set; }
        public virtual IList<PatientLegalName> LegalNames { get; set; }
        public virtual IList<PreviousCommunity> PreviousCommunities { get; set; }
        public virtual IList<PreviousMailAddress> PreviousMailAddresses { get; set; }
        public virtual IList<PhrAccessEntity> PhrAccessHistory { get; set; }
        public virtual IList<PhrHandoutEntity> PhrHandoutHistory { get; set; }
        public virtual IList<VHospitalization> Hospitalizations { get; set; }

        public virtual string PreferredName { get; set; }
        public virtual Pronouns Pronouns { get; set; }
        public virtual string PronounsOther { get; set; }
     #endregion

        #region Members

        /// <summary>
        /// Backing field for UpdatedOn. RegistrationUpdatedOn is stored apart from it and is never
        /// copied back into it.
        /// </summary>
        private DateTime updatedOn;

        /// <summary>
        /// Changes only RegistrationUpdatedOn and leaves UpdatedOn as it was. For example, setting
        /// UpdatedOn to time A and then calling UpdateTimeStamp with time B leaves UpdatedOn at A
        /// and RegistrationUpdatedOn at B.
        /// </summary>
        public virtual void UpdateTimeStamp(DateTime timeStamp)
        {
            RegistrationUpdatedOn = timeStamp;
        }

        #endregion
    }
}
