using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The profile of a patient as the profile view shows it: names, tribes, documents, family, contacts,
    /// restricted health information, veteran and death details, and the sexual orientation and gender
    /// identity (SOGI) entries.
    /// </summary>
    public class PatientsProfile : Model<string>
    {
        private IList<string> alias = new List<string>();
        private IList<OtherTribes> otherTribes = new List<OtherTribes>();
        private IList<PatientsLegalDocs> legalDocuments = new List<PatientsLegalDocs>();
        private IList<HealthRecordNumber> healthRecordNumbers = new List<HealthRecordNumber>();
        private IList<PatientNameChanges> legalNames = new List<PatientNameChanges>();
        private IList<AdvanceDirective> advanceDirectives = new List<AdvanceDirective>();

        public string Name { get; set; }

        public string PreferredName { get; set; }

        public IList<string> Alias
        {
            get { return alias; }
            set { alias = value; }
        }

        public Tribe TribeOfMembership { get; set; }

        public string TribeQuantum { get; set; }

        public string IndianBloodQuantum { get; set; }

        public string TribalEnrollmentNo { get; set; }

        public IList<OtherTribes> OtherTribes
        {
            get { return otherTribes; }
            set { otherTribes = value; }
        }

        public IList<PatientsLegalDocs> LegalDocuments
        {
            get { return legalDocuments; }
            set { legalDocuments = value; }
        }

        public IList<HealthRecordNumber> HealthRecordNumbers
        {
            get { return healthRecordNumbers; }
            set { healthRecordNumbers = value; }
        }

        public IList<PatientNameChanges> LegalNames
        {
            get { return legalNames; }
            set { legalNames = value; }
        }

        public IList<AdvanceDirective> AdvanceDirectives
        {
            get { return advanceDirectives; }
            set { advanceDirectives = value; }
        }

        public Family Family { get; set; }

        public Contact NextOfKin { get; set; }

        public RestrictedHealthInformation RHI { get; set; }

        public NoticeOfPrivacyPractices NoticeOfPrivacyPractices { get; set; }

        public VeteranInformation Veteran { get; set; }

        public ServiceInformation Service { get; set; }

        public DateTime? DateOfDeath { get; set; }

        public string DeathCertificateNo { get; set; }

        public State StateOfDeath { get; set; }

        public IcdDiagnosis UnderlyingCauseOfDeath { get; set; }

        public string PreliminaryCauseOfDeath { get; set; }

        public DateTime? PreliminaryDateOfDeath { get; set; }

        public Pronouns Pronouns { get; set; }

        public string PronounsOther { get; set; }

        public IList<LegalSexDetails> LegalSexDetails { get; set; }

        public IList<GenderIdentities> GenderIdentities { get; set; }

        public IList<SexualOrientations> SexualOrientations { get; set; }

        /// <summary>
        /// The legal sex to show; the client sets it from the newest entry of LegalSexDetails.
        /// </summary>
        public string LegalSex { get; set; }

        /// <summary>
        /// The gender identities to show; the client sets them from the latest entries of GenderIdentities.
        /// </summary>
        public string GenderIdentity { get; set; }

        /// <summary>
        /// The sexual orientations to show; the client sets them from the latest entries of SexualOrientations.
        /// </summary>
        public string SexualOrientation { get; set; }

        /// <summary>
        /// The pronouns to show: the other text when given, else the name of the pronouns.
        /// </summary>
        public string DisplayPronouns
        {
            get { return !string.IsNullOrWhiteSpace(PronounsOther) ? PronounsOther : Pronouns == null ? null : Pronouns.Name; }
        }

        public string PronounsView
        {
            get { return DisplayPronouns; }
        }

        /// <summary>
        /// Whether the family names a father or a mother, as the guarantor of a minor needs.
        /// </summary>
        public bool HasValidFamilyInformation()
        {
            return Family != null && (!string.IsNullOrWhiteSpace(Family.FathersName) || !string.IsNullOrWhiteSpace(Family.MothersMaidenName));
        }
    }
}
