/*
 * Model of one patient's demographics, keyed by a string id, that combines stored properties with
 * values derived for display. The list fields start as empty lists so a new instance can be bound
 * and iterated at once; their setters replace the list as given. PlaceOfBirth, Employment and
 * GenericReminders format other properties on every read and store nothing. LocationOfHome returns
 * a text set directly or else builds one from LocationOfHomeView, so setting it to null switches
 * back to the built value.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The demographics of a patient as the demographics view shows them: personal details, address,
    /// emergency contact, eligibility, languages, race and ethnicity, internet access and personal health
    /// record history.
    /// </summary>
    public class PatientDemographics : Model<string>
    {
        /// <summary>
        /// Each list starts empty rather than null; a caller may still assign null through a
        /// setter, and LocationOfHome iterates locationOfHomeView without a null check.
        /// </summary>
        private IList<EligibilityModifierReason> eligibilityModifierReason = new List<EligibilityModifierReason>();
        private IList<PreviousCommunityModel> previousCommunities = new List<PreviousCommunityModel>();
        private IList<PhrAccess> phrAccessHistory = new List<PhrAccess>();
        private IList<PhrHandout> phrHandoutHistory = new List<PhrHandout>();
        private IList<Languages> otherLanguageSpoken = new List<Languages>();
        private IList<PatientsLocationOfHome> locationOfHomeView = new List<PatientsLocationOfHome>();
        private IList<RaceInformation> raceInformations = new List<RaceInformation>();
        private IList<EthnicityInformation> ethnicityInformations = new List<EthnicityInformation>();
        /// <summary>
        /// Explicit text for LocationOfHome; while this is null, the getter builds the text from
        /// LocationOfHomeView instead.
        /// </summary>
        private string locationOfHome;

        public string Name { get; set; }

        public string SocialSecurityNumber { get; set; }

        public ReasonForNoSSN ReasonForNoSsn { get; set; }

        public SSNVerificationStatus SsnVerificationStatus { get; set; }

        public DateTime DateOfBirth { get; set; }

        public Sex Sex { get; set; }

        public MaritalStatus MaritalStatus { get; set; }

        public string BirthCity { get; set; }

        public State BirthState { get; set; }

        public Religion ReligiousPreference { get; set; }

        public Beneficiary Beneficiary { get; set; }

        public PatientEligibility EligibilityStatus { get; set; }

        public Employer Employer { get; set; }

        public EmploymentStatus EmploymentStatus { get; set; }

        public IList<EligibilityModifierReason> EligibilityModifierReason
        {
            get { return eligibilityModifierReason; }
            set { eligibilityModifierReason = value; }
        }

        public Address Address { get; set; }

        public Contact EmergencyContact { get; set; }

        public IList<PreviousCommunityModel> PreviousCommunities
        {
            get { return previousCommunities; }
            set { previousCommunities = value; }
        }

        public DateTime? LanguagesEntryDate { get; set; }

        public Languages PrimaryLanguage { get; set; }

        public Languages PreferredLanguage { get; set; }

        public InterpreterRequired InterpreterRequired { get; set; }

        public EnglishProficiency EnglishProficiency { get; set; }

        public IList<Languages> OtherLanguageSpoken
        {
            get { return otherLanguageSpoken; }
            set { otherLanguageSpoken = value; }
        }

        public IList<RaceInformation> RaceInformations
        {
            get { return raceInformations; }
            set { raceInformations = value; }
        }

        public IList<EthnicityInformation> EthnicityInformations
        {
            get { return ethnicityInformations; }
            set { ethnicityInformations = value; }
        }

        public InternetAccessQuestion InternetAccessQuestion { get; set; }

        public PreferredReminderMethod PreferredReminderMethod { get; set; }

        public bool? SendGenericInformation { get; set; }

        public IList<PhrAccess> PhrAccessHistory
        {
            get { return phrAccessHistory; }
            set { phrAccessHistory = value; }
        }

        public IList<PhrHandout> PhrHandoutHistory
        {
            get { return phrHandoutHistory; }
            set { phrHandoutHistory = value; }
        }

        public IList<PatientsLocationOfHome> LocationOfHomeView
        {
            get { return locationOfHomeView; }
            set { locationOfHomeView = value; }
        }

        public bool HasNotes { get; set; }

        /// <summary>
        /// Whether the address has street, city, state and ZIP code.
        /// </summary>
        public bool HasValidAddress()
        {
            // Only StreetLine1, City, State and ZipCode are required; whitespace-only text counts
            // as missing and other address fields are not checked. Example: a ZipCode of "  " with
            // everything else filled gives false.
            return Address != null && !string.IsNullOrWhiteSpace(Address.StreetLine1) && !string.IsNullOrWhiteSpace(Address.City)
                   && Address.State != null && !string.IsNullOrWhiteSpace(Address.ZipCode);
        }

        /// <summary>
        /// Whether the patient is younger than 18 years.
        /// </summary>
        public bool IsMinor()
        {
            // Compares against local now minus 18 years, time of day included. Born 17 years and
            // 364 days ago gives true. If DateOfBirth holds midnight, on the 18th birthday the
            // cutoff is that same date at the current time, so the result is already false; the
            // default DateTime.MinValue also gives false.
            return DateOfBirth > DateTime.Now.AddYears(-18);
        }

        /// <summary>
        /// The place of birth on one line: city and state abbreviation.
        /// </summary>
        public string PlaceOfBirth
        {
            // string.Join turns a null element into an empty string, and Trim drops the separator
            // left at either end. City "Town" with no state gives "Town, " trimmed to "Town"; no
            // city with code "XX" gives ", XX" trimmed to "XX"; neither gives an empty string, not
            // null.
            get { return string.Join(", ", new[] { BirthCity, BirthState == null ? null : BirthState.Code }).Trim(',', ' '); }
        }

        /// <summary>
        /// The employment status and employer on one line.
        /// </summary>
        public string Employment
        {
            // Same pattern with " - ": status "Employed" and no employer give "Employed - "
            // trimmed to "Employed", and both missing give an empty string. The trim also strips
            // hyphens or spaces at the outer ends of the names themselves.
            get { return string.Join(" - ", new[] { EmploymentStatus == null ? null : EmploymentStatus.Name, Employer == null ? null : Employer.Name }).Trim('-', ' '); }
        }

        /// <summary>
        /// Whether generic reminders are sent, as Yes or No.
        /// </summary>
        public string GenericReminders
        {
            // Three outcomes: null when the preference was never answered, otherwise "Yes" for
            // true and "No" for false.
            get { return SendGenericInformation == null ? null : SendGenericInformation.Value ? "Yes" : "No"; }
        }

        /// <summary>
        /// The directions to the patient's home: the lines of LocationOfHomeView joined by a line break,
        /// unless a text is set.
        /// </summary>
        public string LocationOfHome
        {
            get
            {
                // Any non-null text wins, an empty string included, so setting "" hides the built
                // lines.
                if (locationOfHome != null)
                {
                    return locationOfHome;
                }

                // Each location becomes one line in list order; a null Location becomes an empty
                // line, and an empty list gives an empty string.
                var lines = new List<string>();
                foreach (var line in LocationOfHomeView)
                {
                    lines.Add(line.Location);
                }

                return string.Join("\n", lines);
            }

            set
            {
                // Setting null restores the built value; LocationOfHomeView itself is never
                // changed here.
                locationOfHome = value;
            }
        }
    }
}
