/*
 * Holds one patient's profile as an aggregate root, where most properties read and write through
 * the single PatientGARRALIN record built in the constructor, while Address, Demographics,
 * Veteran, the contact people, Aliases, race and ethnicity lists and the name live on the patient
 * itself. The Change, Add and Remove methods edit that state, and most of them first stamp the
 * acting person on PatientGarralin.LastUpdatedBy. Some values exist on both sides, and the
 * ILifecycle hooks copy them across: OnSaveOrUpdate pushes patient-side values into the GARRALIN
 * record, and OnLoad pulls them back into the patient-side objects. A value edited on one side
 * therefore reaches the other only when the matching hook runs. ChangeSocialSecurity asks an
 * IPatientProfileService about duplicates and raises a domain event. Query methods such as
 * IsMinor, RecordIsActive and IsEmployed derive their answers from the current state without
 * changing it.
 */
namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using FluentDateTime;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure;
    using Brinotec.Infrastructure.Domain;
    using Brinotec.Infrastructure.Events;
    using Brinotec.Infrastructure.Util;
    using Brinotec.Modules.PatientProfile.Domain.Events;
    using Brinotec.Modules.PatientProfile.Models;
    using Brinotec.Modules.PatientProfile.Services;

    /// <summary>
    /// Patient Entity modeled after an Vista.GARRALIN V2 file
    /// </summary>
    public class Patient : AggregateRoot<long>, ILifecycle
    {
        /// <summary>
        /// Backing store for FathersName. OnSaveOrUpdate fills it from the GARRALIN record's
        /// Father.Name, and OnLoad writes it back into that record, creating the Parent if needed.
        /// </summary>
        private String fatherName;
        /// <summary>
        /// Backing store for MothersMaidenName, filled and read back exactly like the father's name
        /// but from the Mother parent.
        /// </summary>
        private String mothersMaidenName;
        /// <summary>
        /// Backing store for FullName, the flat string that Name parses on every read and rebuilds
        /// on every write.
        /// </summary>
        private string fullname;

        /// <summary>
        /// Used by NHibernate
        /// </summary>
        public Patient()
        {
            // The GARRALIN record is created eagerly, since nearly every property below reads through
            // it and would throw on null.
            this.PatientGarralin = new PatientGARRALIN { Patient = this };
            // Starts empty so AddAlias can append straight away; AddAlias, ChangeAlias and
            // RemoveAlias do no null check of their own and depend on this list existing.
            this.Aliases = new List<Alias>();
            // ChangeEthnicityInformation still re-creates this list if it is null, so this start
            // value matters mainly for patients built in code.
            this.EthnicityInformations = new List<EthnicityInformationEntity>();
            // Like the ethnicity list, ChangeRaceInformation re-creates this if it has become
            // null.
            this.RaceInformations = new List<RaceInformationEntity>();
        }

        /// <summary>
        /// Gets or sets the Father's name.  Copied from <see cref="PatientGarralin.Father"/> <see cref="Parent.Name"/>
        /// </summary>
        protected virtual string FathersName { get => this.fatherName; set => this.fatherName = value; }

        /// <summary>
        /// Gets or sets the mother's maiden name.  Copied from <see cref="PatientGarralin.Mother"/> <see cref="Parent.Name"/>
        /// </summary>
        protected virtual string MothersMaidenName { get => this.mothersMaidenName; set => this.mothersMaidenName = value; }

        /// <summary>
        /// Do not use this
        /// </summary>
        protected virtual string FullName { get => this.fullname; set => this.fullname = value; }

        /// <summary>
        /// Gets or sets the date this patient died.  Also stored on <see cref="PatientGarralin.Death"/> <see cref="PatientDeath.DateOfDeath"/>.
        /// </summary>
        protected virtual DateTime? DateOfDeath { get; set; }

        /// <summary>
        /// Gets or sets the composite PatientGARRALIN object that exists on VistA.
        /// </summary>
        public virtual PatientGARRALIN PatientGarralin { get; set; }

        /// <summary>
        /// Gets or sets the name broken into its components.
        /// </summary>
        public virtual Name Name
        {
            // Each read builds a new Name object from the stored string. Editing the returned
            // object's parts does not change the patient unless the object is assigned back
            // through the setter.
            get => new Name(this.FullName);
            // The setter flattens the components with ToFullName, so only what that flat string
            // keeps survives the next read through the getter.
            set => this.FullName = value.ToFullName();
        }

        /// <summary>
        /// Gets or sets the patient social security number
        /// </summary>
        public virtual string SocialSecurityNumber { get; set; }

        /// <summary>
        /// Gets or sets the reason that no social security number exists.  This will only have a value if <c>SocialSecurityNumber</c> is null.
        /// </summary>
        public virtual ReasonForNoSSN ReasonForNoSSN { get => this.PatientGarralin.ReasonForNoSSN; set => this.PatientGarralin.ReasonForNoSSN = value; }

        /// <summary>
        /// Gets or sets the demographics including Date of Birth and Birth State
        /// </summary>
        public virtual Demographics Demographics { get; set; }

        /// <summary>
        /// Gets or Sets the verification status of the patient's social security number
        /// </summary>
        public virtual SSNVerificationStatus SsnVerificationStatus { get => this.PatientGarralin.SsnVerificationStatus; set => this.PatientGarralin.SsnVerificationStatus = value; }

        /// <summary>
        /// Gets or sets the street addresses associated with a patient.
        /// </summary>
        public virtual Address Address { get; set; }

        /// <summary>
        /// Gets or sets the List of other GARRALIN communities the patient has resided in.
        /// </summary>
        public virtual IList<PreviousCommunity> PreviousCommunities { get => this.PatientGarralin.PreviousCommunities; set => this.PatientGarralin.PreviousCommunities = value; }

        /// <summary>
        /// Gets or sets the list of other mail addresses in which the patient has held.
        /// </summary>
        /// <remarks>
        ///  The Name 'Mail' is a hold over from VADIR.PAT
        /// </remarks>
        public virtual IList<PreviousMailAddress> PreviousMailAddresses { get => this.PatientGarralin.PreviousMailAddresses; set => this.PatientGarralin.PreviousMailAddresses = value; }

        /// <summary>
        /// Gets or sets the home clinic which the patient is registered at
        /// </summary>
        public virtual RegistrationUser RegisteredBy { get; set; }

        /// <summary>
        /// Gets the User that established this patient (copied from <see cref="PatientGarralin"/> <see cref="VHospitalization.EstablishingUser"/>)
        /// </summary>
        public virtual Person EstablishingUser { get => this.PatientGarralin.EstablishingUser; set => this.PatientGarralin.EstablishingUser = value; }

        /// <summary>
        /// Gets the date this patient was established (copied from <see cref="PatientGarralin"/> <see cref="VHospitalization.DateOfAdmission"/>)
        /// </summary>
        public virtual DateTime EstablishedOn { get => this.PatientGarralin.EstablishedOn; set => this.PatientGarralin.EstablishedOn = value; }

        /// <summary>
        /// Gets or sets the Sponsoring VAMC for this patient.
        /// </summary>
        public virtual string HomeLocation { get => this.PatientGarralin.HomeLocation; set => this.PatientGarralin.HomeLocation = value; }

        /// <summary>
        /// Gets the Next of Kin information for this patient
        /// </summary>
        public virtual ContactPerson EmergencyContact { get; set; }

        /// <summary>
        /// Gets the Next of Kin information for this patient
        /// </summary>
        public virtual ContactPerson NextOfKin { get; set; }

        /// <summary>
        /// Gets or sets the details for the father
        /// </summary>
        public virtual Parent Father { get => this.PatientGarralin.Father; set => this.PatientGarralin.Father = value; }

        /// <summary>
        /// Gets or sets the details for the mother
        /// </summary>
        public virtual Parent Mother { get => this.PatientGarralin.Mother; set => this.PatientGarralin.Mother = value; }

        /// <summary>
        /// Gets or sets the eligibilty status of this patient
        /// </summary>
        public virtual PatientEligibility EligibilityStatus { get => this.PatientGarralin.EligibilityStatus; set => this.PatientGarralin.EligibilityStatus = value; }

        /// <summary>
        /// Gets the records at various facilities this patient is received/received care
        /// </summary>
        public virtual IList<HealthRecord> HealthRecords { get => this.PatientGarralin.HealthRecords; set => this.PatientGarralin.HealthRecords = value; }

        /// <summary>
        /// Gets or sets the tribal membership.
        /// </summary>
        public virtual TribalMembership TribalMembership { get => this.PatientGarralin.TribalMembership; set => this.PatientGarralin.TribalMembership = value; }

        /// <summary>
        /// Gets or sets the veteran status and information.
        /// </summary>
        public virtual Domain.Veteran Veteran { get; set; }

        /// <summary>
        /// Gets or sets the death information for the patient.
        /// </summary>
        public virtual PatientDeath Death { get => this.PatientGarralin.Death; set => this.PatientGarralin.Death = value; }

        /// <summary>
        /// Gets or sets the privacy practices
        /// </summary>
        public virtual IList<PrivacyPractice> NoticeOfPrivacyPractice { get => this.PatientGarralin.NoticeOfPrivacyPractice; set => this.PatientGarralin.NoticeOfPrivacyPractice = value; }

        /// <summary>
        /// Gets the list of aliases
        /// </summary>
        public virtual IList<Alias> Aliases { get; set; }

        /// <summary>
        /// Gets or sets the list of languages a patient speaks.
        /// </summary>
        public virtual IList<PatientLanguagesEntry> LanguagesEntries { get => this.PatientGarralin.LanguagesEntries; set => this.PatientGarralin.LanguagesEntries = value; }

        /// <summary>
        /// Gets or sets the list of canned responses to the question, are you a migrant worker?
        /// </summary>
        public virtual IList<MigrantWorkerQuestion> MigrantWorkerQuestions { get => this.PatientGarralin.MigrantWorkerQuestions; set => this.PatientGarralin.MigrantWorkerQuestions = value; }

        /// <summary>
        /// Gets or sets the list of responses to the question, are you classified as homeless?
        /// </summary>
        public virtual IList<HomelessStatusQuestion> HomelessStatusQuestions { get => this.PatientGarralin.HomelessStatusQuestions; set => this.PatientGarralin.HomelessStatusQuestions = value; }

        /// <summary>
        /// Gets or sets the list of documents (forms/dates) that this patient has been entered into the system with.
        /// </summary>
        public virtual IList<PatientLegalDocuments> LegalDocuments { get => this.PatientGarralin.LegalDocuments; set => this.PatientGarralin.LegalDocuments = value; }

        /// <summary>
        /// Gets or sets the list of legal names which this patient has taken.
        /// </summary>
        public virtual IList<PatientLegalName> LegalNames { get => this.PatientGarralin.LegalNames; set => this.PatientGarralin.LegalNames = value; }

        /// <summary>
        /// Gets or sets the list of Race Information
        /// </summary>
        public virtual IList<RaceInformationEntity> RaceInformations { get; set; }

        /// <summary>
        /// Gets or sets the list of Ethnicity information
        /// </summary>
        public virtual IList<EthnicityInformationEntity> EthnicityInformations { get; set; }

        /// <summary>
        /// Like the other pass-through properties that follow, this has no state of its own: reads
        /// and writes go straight to PatientGarralin. If that record is replaced, every one of
        /// these properties reflects the new record. ChangeInternetAccessQuestion appends one entry
        /// here per call.
        /// </summary>
        public virtual IList<InternectAccessQuestionDate> InternectAccessQuestions { get => this.PatientGarralin.InternectAccessQuestions; set => this.PatientGarralin.InternectAccessQuestions = value; }

        /// <summary>
        /// Kept in step with the requested modifiers by ChangePatientEligibility, which matches
        /// entries by their Ien string.
        /// </summary>
        public virtual IList<EligibilityReason> EligibilityReasons { get => this.PatientGarralin.EligibilityReasons; set => this.PatientGarralin.EligibilityReasons = value; }

        public virtual Employer SpousesEmployer { get => this.PatientGarralin.SpousesEmployer; set => this.PatientGarralin.SpousesEmployer = value; }

        /// <summary>
        /// Nullable, so an unknown household size stays null rather than zero.
        /// </summary>
        public virtual int? NumberInHousehold { get => this.PatientGarralin.NumberInHousehold; set => this.PatientGarralin.NumberInHousehold = value; }

        public virtual double? TotalHouseholdIncome { get => this.PatientGarralin.TotalHouseholdIncome; set => this.PatientGarralin.TotalHouseholdIncome = value; }

        public virtual HouseholdIncomePeriod HouseholdIncomePeriod { get => this.PatientGarralin.HouseholdIncomePeriod; set => this.PatientGarralin.HouseholdIncomePeriod = value; }

        /// <summary>
        /// Set by ChangePatientCommunity according to joining-date rules; it is not simply the last
        /// community passed in.
        /// </summary>
        public virtual Community CurrentCommunity { get => this.PatientGarralin.CurrentCommunity; set => this.PatientGarralin.CurrentCommunity = value; }

        /// <summary>
        /// ChangePatientCommunity writes this from the community name, keeping at most 30
        /// characters.
        /// </summary>
        public virtual string CurrentCommunityText { get => this.PatientGarralin.CurrentCommunityText; set => this.PatientGarralin.CurrentCommunityText = value; }

        /// <summary>
        /// ChangePatientRxResidence writes the same value here and onto Demographics.
        /// </summary>
        public virtual PatientResidence RxPatientResidence { get => this.PatientGarralin.RxPatientResidence; set => this.PatientGarralin.RxPatientResidence = value; }

        /// <summary>
        /// Not nullable. ChangePatientCommunity compares each new joining date with it to decide
        /// whether the new community becomes current.
        /// </summary>
        public virtual DateTime CommunityJoiningDate { get => this.PatientGarralin.CommunityJoiningDate; set => this.PatientGarralin.CommunityJoiningDate = value; }

        public virtual IList<RestrictedHealthInformation> RestrictedHealthInformation { get => this.PatientGarralin.RestrictedHealthInformation; set => this.PatientGarralin.RestrictedHealthInformation = value; }

        public virtual string EmailAddress { get => this.PatientGarralin.EmailAddress; set => this.PatientGarralin.EmailAddress = value; }

        public virtual PreferredReminderMethod PreferredReminderMethod { get => this.PatientGarralin.PreferredReminderMethod; set => this.PatientGarralin.PreferredReminderMethod = value; }

        public virtual bool? SendGenericInformation { get => this.PatientGarralin.SendGenericInformation; set => this.PatientGarralin.SendGenericInformation = value; }

        public virtual DateTime? PrivacyAct { get => this.PatientGarralin.PrivacyAct; set => this.PatientGarralin.PrivacyAct = value; }

        /// <summary>
        /// ChangePatientDeathInfo sets this to the current date and time, and OnSaveOrUpdate resets
        /// it to today's date on each save. RecordIsActive reads it to decide whether the record is
        /// recent.
        /// </summary>
        public virtual DateTime UpdatedOn { get => this.PatientGarralin.UpdatedOn; set => this.PatientGarralin.UpdatedOn = value; }

        /// <summary>
        /// UpdatePreferredName writes this as given, with no conversion of blank text to null.
        /// </summary>
        public virtual string PreferredName { get => this.PatientGarralin.PreferredName; set => this.PatientGarralin.PreferredName = value; }

        public virtual Pronouns Pronouns { get => this.PatientGarralin.Pronouns; set => this.PatientGarralin.Pronouns = value; }

        /// <summary>
        /// Free text stored next to Pronouns. UpdatePronouns always writes both together.
        /// </summary>
        public virtual string PronounsOther { get => this.PatientGarralin.PronounsOther; set => this.PatientGarralin.PronounsOther = value; }

        /// <summary>
        /// Method added to assist with less awful syntax for example in Factory classes.  To make the code look nicer.
        /// </summary>
        /// <returns>
        /// This instance
        /// </returns>
        public virtual Patient WithEligibility()
        {
            // Returns the same instance with nothing changed, so a caller can chain it in a fluent
            // build.
            return this;
        }

        /// <summary>
        /// Either the patient has a reason for having no number or has a number (or null), never
        /// both set by this method. Giving a reason wipes the stored number and leaves the
        /// verification status as it was. Giving no reason clears any stored reason, runs the
        /// duplicate check, stores the number and overwrites the verification status. Returns this
        /// instance for chaining.
        /// </summary>
        public virtual Patient ChangeSocialSecurity(Person updatedBy, IPatientProfileService patientProfileService, string ssn, ReasonForNoSSN reasonForNoSsn, SSNVerificationStatus ssnVerificationStatus = null)
        {
            this.PatientGarralin.LastUpdatedBy = updatedBy;
            // The reason argument alone chooses the branch. A non-null reason wins even when an
            // ssn string is also passed, and that string is then ignored.
            if (reasonForNoSsn != null)
            {
                this.ReasonForNoSSN = reasonForNoSsn;
                this.SocialSecurityNumber = null;
            }
            else
            {
                this.ReasonForNoSSN = null;
                // The patient's own Id is passed with the number, so the service can tell this
                // patient's record apart from others holding the same number.
                if (patientProfileService.IsSSNDuplicate(ssn, this.Id))
                {
                    // Raising the event does not stop the method. The number below is stored even
                    // when it is a duplicate, and any handler of the event decides what follows.
                    DomainEvents.Raise(new DuplicateSSNFound());
                }

                // Blank or whitespace-only input is stored as null. For example, "   " with no
                // reason leaves the patient with neither a number nor a reason.
                this.SocialSecurityNumber = string.IsNullOrWhiteSpace(ssn) ? null : ssn;
                // The parameter defaults to null, so a call that omits it clears any earlier
                // verification status.
                this.SsnVerificationStatus = ssnVerificationStatus;
            }

            return this;
        }

        /// <summary>
        /// Writes straight to the GARRALIN record, storing the text exactly as given, including
        /// empty or whitespace strings.
        /// </summary>
        public virtual void UpdatePreferredName(Person lastUpdatedBy, string preferredNameText)
        {
            PatientGarralin.LastUpdatedBy = lastUpdatedBy;
            PatientGarralin.PreferredName = preferredNameText;
        }

        /// <summary>
        /// Both pronoun fields are replaced together, so passing null for pronounOther clears any
        /// earlier free text, even when the pronoun itself is unchanged.
        /// </summary>
        public virtual void UpdatePronouns(Person lastUpdatedBy, Pronouns pronoun, string pronounOther)
        {
            PatientGarralin.LastUpdatedBy = lastUpdatedBy;
            PatientGarralin.Pronouns = pronoun;
            PatientGarralin.PronounsOther = pronounOther;
        }

        /// <summary>
        /// Full replacement of the demographic fields this overload names. Every optional argument
        /// left out overwrites the stored value with null, so a call without religion or employer
        /// erases them. Only birthCity is turned from blank to null. RxPatientResidence and any
        /// fields not listed here keep their values.
        /// </summary>
        public virtual void ChangeDemographics(Person updatedBy, DateTime dateOfBirth, MaritalStatus maritalStatus, Sex sex, Religion religion = null, string birthCity = null, State birthState = null, Beneficiary beneficiary = null, string locationOfHome = null, Employer employer = null, EmploymentStatus employmentStatus = null)
        {
            this.PatientGarralin.LastUpdatedBy = updatedBy;

            // Demographics may be absent on a patient that has never had demographics set, so it
            // is created on first use rather than assumed.
            if (this.Demographics == null)
            {
                this.Demographics = new Demographics();
            }

            this.Demographics.DateOfBirth = dateOfBirth;
            this.Demographics.MaritalStatus = maritalStatus;
            this.Demographics.Sex = sex;
            this.Demographics.Religion = religion;
            this.Demographics.Employer = employer;
            this.Demographics.EmploymentStatus = employmentStatus;

            this.Demographics.BirthCity = !string.IsNullOrWhiteSpace(birthCity) ? birthCity : null;
            this.Demographics.BirthState = birthState;

            this.Demographics.Beneficiary = beneficiary;
            this.Demographics.LocationOfHome = locationOfHome;
        }

        /// <summary>
        /// Narrow overload that changes only the date of birth and sex, leaving marital status,
        /// religion, employer and the other fields as they were.
        /// </summary>
        public virtual void ChangeDemographics(Person updatedBy, DateTime dateOfBirth, Sex sex)
        {
            this.PatientGarralin.LastUpdatedBy = updatedBy;

            if (this.Demographics == null)
            {
                this.Demographics = new Demographics();
            }

            this.Demographics.DateOfBirth = dateOfBirth;
            this.Demographics.Sex = sex;
        }

        /// <summary>
        /// Find-or-create: returns the patient's health record at the given facility, adding one if
        /// none exists. The caller receives the live record and can edit it further.
        /// </summary>
        public virtual HealthRecord ChangeHealthRecord(Person updatedBy, Facility facility)
        {
            this.PatientGarralin.LastUpdatedBy = updatedBy;

            // Matches with == on the Facility reference or on its overloaded equality. The first
            // match is used if several exist.
            var healthRecord = this.HealthRecords.Where(x => x.Facility == facility).FirstOrDefault();

            if (healthRecord == null)
            {
                // The Id joins the patient Id and the facility Id with "||". For example, patient
                // 42 at facility "500" gets "42||500", and Ien takes the facility Id alone.
                healthRecord = new HealthRecord { Id = Id + "||" + facility.Id, Ien = facility.Id, Patient = this, Facility = facility };
                this.HealthRecords.Add(healthRecord);
            }

            return healthRecord;
        }

        /// <summary>
        /// Replaces the current address and keeps the old one in PreviousMailAddresses whenever
        /// they differ. Each text part of the new address is turned from blank to null before
        /// comparison. Because of that, re-sending the same values, even with whitespace-only
        /// fields in place of empty ones, counts as no change.
        /// </summary>
        public virtual void ChangeAddress(Person updatedBy, string streetLine1, string streetLine2 = null, string streetLine3 = null, string city = null, State state = null, string zipCode = null, string nonUsZipCode = null, string workPhone = null, string residencePhone = null, string otherPhone = null)
        {
            this.PatientGarralin.LastUpdatedBy = updatedBy;

            // The history list is created before it may be needed, so the archive step below can
            // always append to it.
            if (PreviousMailAddresses == null)
            {
                PreviousMailAddresses = new List<PreviousMailAddress>();
            }

            // Every optional part left out becomes null in the new address, so a call with only
            // streetLine1 drops the stored city, phones and zip codes once the address is
            // replaced.
            Address newAddress = new Address
                                     {
                                         StreetLine1 = !string.IsNullOrWhiteSpace(streetLine1) ? streetLine1 : null,
                                         StreetLine2 = !string.IsNullOrWhiteSpace(streetLine2) ? streetLine2 : null,
                                         StreetLine3 = !string.IsNullOrWhiteSpace(streetLine3) ? streetLine3 : null,
                                         City = !string.IsNullOrWhiteSpace(city) ? city : null,
                                         State = state,
                                         ZipCode = !string.IsNullOrWhiteSpace(zipCode) ? zipCode : null,
                                         NonUsZipCode = !string.IsNullOrWhiteSpace(nonUsZipCode) ? nonUsZipCode : null,
                                         WorkPhone = !string.IsNullOrWhiteSpace(workPhone) ? workPhone : null,
                                         ResidencePhone = !string.IsNullOrWhiteSpace(residencePhone) ? residencePhone : null,
                                         PhoneNumber = !string.IsNullOrWhiteSpace(otherPhone) ? otherPhone : null
                                     };


            // A first address is stored directly with no history entry, since there is nothing to
            // archive.
            if (Address != null)
            {
                // Uses the Address type's own Equals. If it reports the two as equal, nothing is
                // assigned, so the existing Address object stays in place.
                if (!Address.Equals(newAddress))
                {
                    // The archived copy keeps only the street lines, city, state, zip code and
                    // residence phone. Work phone, other phone and the non-US zip code are not
                    // carried into history. Each text field is passed through Left with limits of
                    // 35 for the first street line, 30 for the others and 5 for the zip code, and
                    // the city uses Left(15, 2). DateChanged records only the day, not the time.
                    var previousMailAddress = new PreviousMailAddress
                                                  {
                        City = !string.IsNullOrEmpty(Address.City) ? Address.City.Left(15,2) : null,
                        DateChanged = DateTime.Today,
                        Patient = this,
                        ResidencePhone = Address.ResidencePhone,
                        State = Address.State,
                        StreetLine1 = !string.IsNullOrEmpty(Address.StreetLine1) ? Address.StreetLine1.Left(35) : null,
                        StreetLine2 = !string.IsNullOrEmpty(Address.StreetLine2) ? Address.StreetLine2.Left(30) : null,
                        StreetLine3 = !string.IsNullOrEmpty(Address.StreetLine3) ? Address.StreetLine3.Left(30) : null,
                        ZipCode = !string.IsNullOrEmpty(Address.ZipCode) ? Address.ZipCode.Left(5) : null
                                                  };

                    // The old address is archived before the assignment that follows overwrites
                    // it, because the archive reads from the current Address.
                    PreviousMailAddresses.Add(previousMailAddress);
                    Address = newAddress;
                }
            }
            else
            {
                Address = newAddress;
            }
        }

        /// <summary>
        /// Demographics is created if missing, because the residence is stored on it as well as on
        /// the GARRALIN record.
        /// </summary>
        public virtual void ChangePatientRxResidence(Person updatedBy, PatientResidence patientResidence)
        {
            this.PatientGarralin.LastUpdatedBy = updatedBy;

            if (this.Demographics == null)
            {
                this.Demographics = new Demographics();
            }

            // The residence is written to both Demographics and the GARRALIN record, which are kept in
            // step only here.
            this.Demographics.RxPatientResidence = patientResidence;
            PatientGarralin.RxPatientResidence = patientResidence;
        }

        /// <summary>
        /// Fluent variant of ChangeTribeOfMembership that returns this instance. It stores both
        /// quantum strings exactly as given, without turning blanks into null, and leaves
        /// EnrollmentNumber and OtherTribes untouched.
        /// </summary>
        public virtual Patient MemberOf(Person updatedBy,Tribe tribe, string tribeQuantum, string bloodQuantum)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;

            if (this.TribalMembership == null)
            {
                this.TribalMembership = new TribalMembership();
            }

            this.TribalMembership.Tribe = tribe;
            this.TribalMembership.IndianBloodQuantum = bloodQuantum;
            this.TribalMembership.TribeQuantum = tribeQuantum;

            return this;
        }

        /// <summary>
        /// Rewrites every veteran field on each call. serviceConnected defaults to false and the
        /// other optional arguments to null, so omitting them clears earlier values. Only the claim
        /// number and disability description turn blank text into null.
        /// </summary>
        public virtual void ChangeVeteranServiceInfo(Person updatedBy, bool? isVeteran, string claimNumber = null, bool serviceConnected = false, VietnamServiceIndicated vietnamServiceIndicated = null, BranchOfService serviceBranch = null, DateTime? serviceEntryDate = null, DateTime? serviceSeparationDate = null, string descriptionOfVaDisability = null, bool? validVaCard = null, DateTime? dateVaCardCopyObtained = null)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;

            if (Veteran == null)
            {
                Veteran = new Domain.Veteran();
            }

            Veteran.ClaimNumber = !string.IsNullOrWhiteSpace(claimNumber) ? claimNumber : null;
            Veteran.IsVeteran = isVeteran;
            Veteran.ServiceConnected = serviceConnected;
            Veteran.VietnamServiceIndicated = vietnamServiceIndicated;
            Veteran.ServiceBranch = serviceBranch;
            Veteran.ServiceEntryDate = serviceEntryDate;
            Veteran.ServiceSeparationDate = serviceSeparationDate;
            Veteran.DescriptionOfVaDisability = !string.IsNullOrWhiteSpace(descriptionOfVaDisability) ? descriptionOfVaDisability : null;
            Veteran.ValidVaCard = validVaCard;
            Veteran.DateVaCardCopyObtained = dateVaCardCopyObtained;
            // Stamped with today's date on every call, whether or not any value actually changed.
            // OnSaveOrUpdate later copies it into the GARRALIN record.
            Veteran.VaInfoUpdated = DateTime.Today;
        }

        /// <summary>
        /// Reuses an existing contact object and replaces its name, address and relationship
        /// together. Leaving out address clears any stored one. The name is stored as given. The
        /// relationship is copied into the GARRALIN record by OnSaveOrUpdate.
        /// </summary>
        public virtual void ChangeNextOfKin(Person updatedBy, string name, Relationship relationship, Address address = null)
        {
            this.PatientGarralin.LastUpdatedBy = updatedBy;
            if (this.NextOfKin == null)
            {
                this.NextOfKin = new ContactPerson();
            }

            this.NextOfKin.Name = name;
            this.NextOfKin.Address = address;
            this.NextOfKin.Relationship = relationship;
        }

        /// <summary>
        /// Same replace-all behaviour as ChangeNextOfKin, applied to the emergency contact.
        /// </summary>
        public virtual void ChangeEmergencyContact(Person updatedBy, string name, Relationship relationship, Address address = null)
        {
            this.PatientGarralin.LastUpdatedBy = updatedBy;
            if (this.EmergencyContact == null)
            {
                this.EmergencyContact = new ContactPerson();
            }

            this.EmergencyContact.Name = name;
            this.EmergencyContact.Address = address;
            this.EmergencyContact.Relationship = relationship;
        }

        /// <summary>
        /// Keeps the existing Parent object but overwrites every one of its fields. A call passing
        /// only updatedBy therefore blanks the father's details while leaving an empty Parent in
        /// place. Text fields turn blank input into null.
        /// </summary>
        public virtual void ChangeFatherDetail(
            Person updatedBy,
            string fathersName = null,
            string fatherBirthCity = null,
            State fatherBirthState = null,
            Employer fatherEmployer = null,
            string fatherPhone = null,
            string fatherCellPhone = null,
            string fatherEmail = null)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            if (Father == null)
            {
                Father = new Parent();
            }

            Father.BirthCity = !string.IsNullOrWhiteSpace(fatherBirthCity) ? fatherBirthCity : null;
            Father.BirthState = fatherBirthState;
            // The name written here becomes FathersName at the next OnSaveOrUpdate, and that copy
            // is what OnLoad restores later.
            Father.Name = !string.IsNullOrWhiteSpace(fathersName) ? fathersName : null;
            Father.Employer = fatherEmployer;
            Father.Phone = !string.IsNullOrWhiteSpace(fatherPhone) ? fatherPhone : null;
            Father.CellPhone = !string.IsNullOrWhiteSpace(fatherCellPhone) ? fatherCellPhone : null;
            Father.EmailAddress = !string.IsNullOrWhiteSpace(fatherEmail) ? fatherEmail : null;
        }

        /// <summary>
        /// Mirror of ChangeFatherDetail for the mother. Mother.Name feeds MothersMaidenName through
        /// OnSaveOrUpdate.
        /// </summary>
        public virtual void ChangeMotherDetail(
            Person updatedBy,
            string motherName = null,
            string motherBirthCity = null,
            State motherBirthState = null,
            Employer motherEmployer = null,
            string motherPhone = null,
            string motherCellPhone = null,
            string motherEmail = null)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            if (Mother == null)
            {
                Mother = new Parent();
            }

            Mother.BirthCity = !string.IsNullOrWhiteSpace(motherBirthCity) ? motherBirthCity : null;
            Mother.BirthState = motherBirthState;
            Mother.Name = !string.IsNullOrWhiteSpace(motherName) ? motherName : null;
            Mother.Employer = motherEmployer;
            Mother.Phone = !string.IsNullOrWhiteSpace(motherPhone) ? motherPhone : null;
            Mother.CellPhone = !string.IsNullOrWhiteSpace(motherCellPhone) ? motherCellPhone : null;
            Mother.EmailAddress = !string.IsNullOrWhiteSpace(motherEmail) ? motherEmail : null;
        }

        /// <summary>
        /// dateOfDeath decides the branch. With a value, the death record is created or updated.
        /// Without one, it is removed. In both branches the preliminary cause is written onto a
        /// hospitalization whose discharge time exactly equals preliminaryDateOfDeath, if such a
        /// hospitalization exists.
        /// </summary>
        public virtual void ChangePatientDeathInfo(
            Person updatedBy,
            DateTime? dateOfDeath,
            string deathCertificateNo,
            string preliminaryCauseOfDeath,
            DateTime preliminaryDateOfDeath,
            State stateOfDeath = null,
            IcdDiagnosis underlyingCauseOfDeath = null)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            // Records the full current date and time. OnSaveOrUpdate replaces it with today's date
            // when the entity is saved.
            PatientGarralin.UpdatedOn = DateTime.Now;
            if (dateOfDeath.HasValue)
            {
                if (Death == null)
                {
                    Death = new PatientDeath();
                }

                // The date goes to the patient's own DateOfDeath. The certificate number, state
                // and underlying cause go on the Death record that follows.
                this.DateOfDeath = dateOfDeath;
                Domain.PatientDeath patientDeath = Death;
                patientDeath.DeathCertificateNo = deathCertificateNo;
                patientDeath.StateOfDeath = stateOfDeath;
                patientDeath.UnderlyingCauseOfDeath = underlyingCauseOfDeath;
                // Matching needs an exact DateTime equality, including the time of day. Only the
                // first matching hospitalization is updated.
                VHospitalization vHospitalization = this.PatientGarralin.Hospitalizations.FirstOrDefault(x => x.Patient == PatientGarralin && x.DateOfDischarge == preliminaryDateOfDeath);
                if (vHospitalization != null)
                {
                    vHospitalization.PreliminaryCauseOfDeath = preliminaryCauseOfDeath;
                }
            }
            else
            {
                // With Death null, RecordIsActive can again treat the record as active.
                this.Death = null;
                DateOfDeath = null;

                VHospitalization vHospitalization = this.PatientGarralin.Hospitalizations.FirstOrDefault(x => x.Patient == PatientGarralin && x.DateOfDischarge == preliminaryDateOfDeath);
                if (vHospitalization != null)
                {
                    vHospitalization.PreliminaryCauseOfDeath = preliminaryCauseOfDeath;
                }
            }
        }

        /// <summary>
        /// Maintains a single notice of privacy practices. If none exists, a one-item list is
        /// created. Otherwise the first entry is overwritten in place, so entries after the first
        /// are never changed by this method. Every field is replaced, and omitted optional values
        /// become null.
        /// </summary>
        public virtual void ChangeNoticeOfPrivacyPractices(
            Person updatedBy,
            bool receivedByPatient,
            bool acknowledgementSigned,
            DateTime? receivedDate = null,
            string reason = null,
            DateTime? dateOfEntry = null)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            if (NoticeOfPrivacyPractice == null || NoticeOfPrivacyPractice.Count == 0)
            {
                NoticeOfPrivacyPractice = new List<PrivacyPractice>
                                         {
                                             new PrivacyPractice
                                                 {
                                                     ReceivedByPatient = receivedByPatient,
                                                     AcknowledgementSigned = acknowledgementSigned,
                                                     ReceivedDate = receivedDate,
                                                     Reason = reason,
                                                     DateOfEntry = dateOfEntry,
                                                     Patient = this
                                                 }
                                         };
            }
            else
            {
                if (NoticeOfPrivacyPractice.Count > 0)
                {
                    var noticeOfPrivacy = NoticeOfPrivacyPractice[0];
                    noticeOfPrivacy.ReceivedByPatient = receivedByPatient;
                    noticeOfPrivacy.AcknowledgementSigned = acknowledgementSigned;
                    noticeOfPrivacy.ReceivedDate = receivedDate;
                    noticeOfPrivacy.Reason = reason;
                    noticeOfPrivacy.DateOfEntry = dateOfEntry;
                }
            }
        }

        /// <summary>
        /// Replaces the primary tribe and its quantum and enrollment values, turning blank strings
        /// into null. OtherTribes is left unchanged.
        /// </summary>
        public virtual void ChangeTribeOfMembership(
            Person updatedBy,
            string indianBloodQuantum,
            Tribe tribeOfMembership,
            string tribeQuantum,
            string tribalEnrollmentNo)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            if (this.TribalMembership == null)
            {
                TribalMembership = new TribalMembership();
            }

            TribalMembership.IndianBloodQuantum = !string.IsNullOrWhiteSpace(indianBloodQuantum) ? indianBloodQuantum : null;
            TribalMembership.Tribe = tribeOfMembership;
            TribalMembership.TribeQuantum = !string.IsNullOrWhiteSpace(tribeQuantum) ? tribeQuantum : null;
            TribalMembership.EnrollmentNumber = !string.IsNullOrWhiteSpace(tribalEnrollmentNo) ? tribalEnrollmentNo : null;
        }

        /// <summary>
        /// Appends without any duplicate check, so adding the same tribe twice gives two entries.
        /// The tribe is linked back to this patient before it is stored, and a null otherTribe
        /// throws at that step.
        /// </summary>
        public virtual void AddOtherTribe(Person updatedBy, OtherTribe otherTribe)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;

            if (this.TribalMembership == null)
            {
                TribalMembership = new TribalMembership();
            }

            if (TribalMembership.OtherTribes == null)
            {
                TribalMembership.OtherTribes = new List<OtherTribe>();
            }

            otherTribe.Patient = this;

            TribalMembership.OtherTribes.Add(otherTribe);
        }

        /// <summary>
        /// Appends with no duplicate or blank check, so the same alias can be stored more than
        /// once.
        /// </summary>
        public virtual void AddAlias(Person updatedBy, string alias)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            Aliases.Add(new Alias { Name = alias, Patient = this });
        }

        /// <summary>
        /// Matching ignores case and surrounding spaces. For example, oldAlias " smith " matches a
        /// stored "SMITH". Every matching alias is renamed, not just the first. Each stored alias
        /// must have a non-null Name, because every one is upper-cased during the search.
        /// </summary>
        public virtual void ChangeAlias(Person updatedBy, string alias, string oldAlias)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            Aliases.Where(x => x.Name.ToUpper().Trim() == oldAlias.ToUpper().Trim()).ToList().ForEach(s => { s.Name = alias; });
        }

        /// <summary>
        /// Uses the same case- and space-insensitive match as ChangeAlias, but removes only the
        /// first match, so duplicates with that name remain.
        /// </summary>
        public virtual void RemoveAlias(Person updatedBy, string alias)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            Alias item = Aliases.FirstOrDefault(x => x.Name.ToUpper().Trim() == alias.ToUpper().Trim());
            Aliases.Remove(item);
        }

        /// <summary>
        /// Always appends a new dated entry instead of editing an earlier one, so the list builds a
        /// history. The entry starts with an empty list of other languages, which AddOtherLanguages
        /// fills afterwards, so the language entry has to be added first.
        /// </summary>
        public virtual void ChangePatientLanguages(Person updatedBy, DateTime entryDate, Languages primaryLanguage, Languages preferredLanguage = null, EnglishProficiency englishProficiency = null, InterpreterRequired interpreterRequired = null)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            if (LanguagesEntries == null)
            {
                LanguagesEntries = new List<PatientLanguagesEntry>();
            }

            // Patient here is the GARRALIN record, not this entity, unlike most child objects
            // built elsewhere in this class.
            PatientLanguagesEntry languagesEntry = new PatientLanguagesEntry
            {
                LanguagesEntryDate = entryDate,
                EnglishProficiency = englishProficiency,
                PrimaryLanguage = primaryLanguage,
                PreferredLanguage = preferredLanguage,
                InterpreterRequired = interpreterRequired,
                OtherLanguagesSpoken = new List<OtherLanguageSpoken>(),
                Patient = PatientGarralin
            };
            LanguagesEntries.Add(languagesEntry);
        }

        /// <summary>
        /// Replaces the other-languages list of the most recent entry by date and empties the lists
        /// of all older entries. For example, with entries dated D1 before D2 and input [A, B, A],
        /// the D2 entry ends up with A and B, and the D1 entry is empty. Passing null clears every
        /// entry and adds nothing.
        /// </summary>
        public virtual void AddOtherLanguages(Person updatedBy, IList<Languages> otherLanguages = null)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            // Max throws InvalidOperationException when LanguagesEntries is empty, so at least one
            // entry must exist before this is called.
            DateTime latestEntryDate = this.LanguagesEntries.Max(x => x.LanguagesEntryDate);
            // Clearing happens before the latest entry is picked, so older entries lose their
            // other languages even if the method then returns early.
            foreach (PatientLanguagesEntry languagesEntry in this.LanguagesEntries.Where(x => x.OtherLanguagesSpoken != null))
            {
                languagesEntry.OtherLanguagesSpoken.Clear();
            }

            // When two entries share the latest date, the first of them in list order is chosen.
            PatientLanguagesEntry latestEntry = this.LanguagesEntries.Where(x => x.LanguagesEntryDate == latestEntryDate).FirstOrDefault();

            if (latestEntry == null)
            {
                return;
            }

            if (otherLanguages == null)
            {
                return;
            }

            latestEntry.OtherLanguagesSpoken.Clear();
            foreach (var otherLanguage in otherLanguages)
            {
                // The Id joins the entry Id and the language ID with "||", making each pairing
                // unique within an entry.
                OtherLanguageSpoken otherLanguageSpoken = new OtherLanguageSpoken
                                                              {
                                                                  PatientLanguagesEntry = latestEntry,
                                                                  OtherLanguage = otherLanguage,
                                                                  Id = latestEntry.Id + "||" + otherLanguage.ID
                                                              };

                // Skips a language already added in this call, so a repeated ID in the input is
                // stored once.
                if (latestEntry.OtherLanguagesSpoken.Where(x => x.OtherLanguage.ID == otherLanguage.ID).Count() <= 0)
                {
                    latestEntry.OtherLanguagesSpoken.Add(otherLanguageSpoken);
                }
            }
        }

        /// <summary>
        /// Appends a new answer on every call rather than replacing one. GetEffectiveMigrantStatus
        /// returns the last item in the list, which is the last one added, not necessarily the
        /// latest by date.
        /// </summary>
        public virtual void ChangeMigrantWorkerQuestion(Person updatedBy, DateTime migrantWorkerQuestionDate, MigrantWorkerStatus migrantWorkerStatus = null, MigrantWorkerType migrantWorkerType = null)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;

            MigrantWorkerQuestions.Add(new MigrantWorkerQuestion { MigrantWorkerQuestionDate = migrantWorkerQuestionDate, MigrantWorkerStatus = migrantWorkerStatus, MigrantWorkerType = migrantWorkerType, Patient = this });
        }

        /// <summary>
        /// Same append-only history as the migrant worker answers. GetEffectiveHomelessStatus
        /// likewise takes the last item in list order.
        /// </summary>
        public virtual void ChangeHomelessStatusQuestion(Person updatedBy, DateTime homelessStatusQuestionDate, HomelessStatus homelessStatus = null, HomelessType homelessType = null)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;

            HomelessStatusQuestions.Add(new HomelessStatusQuestion { HomelessStatusQuestionDate = homelessStatusQuestionDate, HomelessStatus = homelessStatus, HomelessType = homelessType, Patient = this });
        }

        /// <summary>
        /// Always adds a new document, turning a blank document text into null and stamping the
        /// entry time with the current date and time.
        /// </summary>
        public virtual void AddLegalDocument(
            Person updatedBy,
            EligibilityModifiers legalDocument,
            string document,
            DateTime? effectiveDate,
            DateTime? dateAddedToFile,
            DateTime? endDate)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            if (LegalDocuments == null)
            {
                LegalDocuments = new List<PatientLegalDocuments>();
            }

            PatientLegalDocuments legalDocuments = new PatientLegalDocuments
            {
                LegalDocument = legalDocument,
                Document = !string.IsNullOrWhiteSpace(document) ? document : null,
                EffectiveDate = effectiveDate,
                DateAddedToFile = dateAddedToFile,
                EndDate = endDate,
                Patient = this,
                DatetimeOfEntry = DateTime.Now
            };
            LegalDocuments.Add(legalDocuments);
        }

        /// <summary>
        /// documentId must parse as a long and must match exactly one stored document. Parsing
        /// happens inside the search, so non-numeric text throws FormatException. Two matches make
        /// SingleOrDefault throw, and no match leaves null, which throws on the first assignment.
        /// The entry time is refreshed to now.
        /// </summary>
        public virtual void ChangeLegalDocument(
            Person updatedBy,
            string documentId,
            EligibilityModifiers legalDocument,
            string document,
            DateTime? effectiveDate,
            DateTime? dateAddedToFile,
            DateTime? endDate)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            if (LegalDocuments != null)
            {
                PatientLegalDocuments patientLegalDocument = LegalDocuments.SingleOrDefault(x => x.Id == long.Parse(documentId));
                patientLegalDocument.LegalDocument = legalDocument;
                patientLegalDocument.Document = !string.IsNullOrWhiteSpace(document) ? document : null;
                patientLegalDocument.EffectiveDate = effectiveDate;
                patientLegalDocument.DateAddedToFile = dateAddedToFile;
                patientLegalDocument.EndDate = endDate;
                patientLegalDocument.Patient = this;
                patientLegalDocument.DatetimeOfEntry = DateTime.Now;
            }
        }

        /// <summary>
        /// Takes documentId before updatedBy, unlike the other change methods. The same
        /// parse-and-single-match rules as ChangeLegalDocument apply to the lookup.
        /// </summary>
        public virtual void RemoveLegalDocument(string documentId, Person updatedBy)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            if (LegalDocuments != null)
            {
                var patientLegalDocument = LegalDocuments.SingleOrDefault(x => x.Id == long.Parse(documentId));
                LegalDocuments.Remove(patientLegalDocument);
            }
        }

        /// <summary>
        /// Appends a new legal-name record, turning blank name and document number into null. The
        /// name-change date and the person entering it come from the caller.
        /// </summary>
        public virtual void AddLegalName(
            Person updatedBy,
            string patientsNameChangedTo,
            string documentNumber,
            EligibilityModifiers proofProvided,
            DateTime dateChanged,
            Person enteredBy)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            if (LegalNames == null)
            {
                LegalNames = new List<PatientLegalName>();
            }

            PatientLegalName patientLegalName = new PatientLegalName
                                                    {
                PatientsNameChangedTo = !string.IsNullOrWhiteSpace(patientsNameChangedTo) ? patientsNameChangedTo : null,
                DocumentNumber = !string.IsNullOrWhiteSpace(documentNumber) ? documentNumber : null,
                ProofProvided = proofProvided,
                DateChanged = dateChanged,
                EnteredBy = enteredBy,
                Patient = this
                                                    };
            LegalNames.Add(patientLegalName);
        }

        /// <summary>
        /// aliasId is matched against the legal name's Id, with the same long-parse and
        /// single-match rules as the legal document methods. The new name is stored as given, while
        /// the document number turns blank into null.
        /// </summary>
        public virtual void ChangeLegalName(
            Person updatedBy,
            string aliasId,
            string patientsNameChangedTo,
            string documentNumber,
            EligibilityModifiers proofProvided,
            DateTime dateChanged,
            Person enteredBy)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            if (LegalNames != null)
            {
                PatientLegalName patientLegalName = LegalNames.SingleOrDefault(x => x.Id == long.Parse(aliasId));
                patientLegalName.DateChanged = dateChanged;
                patientLegalName.DocumentNumber = !string.IsNullOrWhiteSpace(documentNumber) ? documentNumber : null;
                patientLegalName.PatientsNameChangedTo = patientsNameChangedTo;
                patientLegalName.ProofProvided = proofProvided;
                patientLegalName.EnteredBy = enteredBy;
            }
        }

        /// <summary>
        /// The documentId argument here identifies a legal name record. It is parsed and matched in
        /// the same way as in RemoveLegalDocument.
        /// </summary>
        public virtual void RemoveLegalName(string documentId, Person updatedBy)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            if (LegalNames != null)
            {
                PatientLegalName patientLegalName = LegalNames.SingleOrDefault(x => x.Id == long.Parse(documentId));
                LegalNames.Remove(patientLegalName);
            }
        }

        /// <summary>
        /// Builds a Name from the four parts and assigns it through the Name property, so it is
        /// stored as one flattened full-name string. Aliases and legal-name history are not
        /// touched.
        /// </summary>
        public virtual void ChangeName(Person updatedBy, string firstName, string lastName, string mi, string suffix)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            this.Name = new Name { FirstName = firstName, LastName = lastName, MiddleInitial = mi, Suffix = suffix };
        }

        /// <summary>
        /// Keeps a single restricted-information record. If the list is null or empty, a new record
        /// is built and added. Otherwise the first record is updated in place. In both cases
        /// SetRHIByStatus decides which fields change.
        /// </summary>
        public virtual void ChangeRestrictedHealthInformation(Person updatedBy, string rhiReason, RhiStatus status, string approvingOfficial, DateTime approvedDate, Person enteredBy)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;

            if (this.RestrictedHealthInformation == null || this.RestrictedHealthInformation.Count == 0)
            {
                this.RestrictedHealthInformation = new List<RestrictedHealthInformation>();
                RestrictedHealthInformation newRestrictedInfo = new RestrictedHealthInformation();
                SetRHIByStatus(updatedBy, status, newRestrictedInfo, approvedDate, approvingOfficial, enteredBy, rhiReason);
                this.RestrictedHealthInformation.Add(newRestrictedInfo);
            }
            else
            {
                SetRHIByStatus(updatedBy, status, this.RestrictedHealthInformation[0], approvedDate, approvingOfficial, enteredBy, rhiReason);
            }
        }

        /// <summary>
        /// Each status code writes its own group of date, official and entered-by fields and leaves
        /// the other groups alone, so one record accumulates values across statuses. For example, a
        /// call with code A and then one with R leaves both the Approved and Revoked fields filled,
        /// with Status set to R. A code outside the five cases changes no group but still sets
        /// Patient, reason and Status.
        /// </summary>
        private void SetRHIByStatus(Person updatedBy, RhiStatus status, RestrictedHealthInformation rhi, DateTime approvedDate, string approvingOfficial, Person enteredBy, string rhiReason)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            // status must not be null, because its Code is read before anything else.
            switch (status.Code)
            {
                case "A":
                    rhi.ApprovedDate = approvedDate;
                    rhi.ApprovedOfficial = string.IsNullOrWhiteSpace(approvingOfficial) ? null : approvingOfficial;
                    rhi.ApprovedEnterdUpdatedDate = DateTime.Now;
                    rhi.ApprovedEnterdUpdatedBy = enteredBy;
                    break;
                case "N":
                    rhi.NotApprovedDate = approvedDate;
                    rhi.NotApprovedOfficial = string.IsNullOrWhiteSpace(approvingOfficial) ? null : approvingOfficial;
                    rhi.NotApprovedEnterdUpdatedDate = DateTime.Now;
                    rhi.NotApprovedEnterdUpdatedBy = enteredBy;
                    break;
                // The P case ignores approvingOfficial; only a date and the entering person are
                // recorded.
                case "P":
                    rhi.PendingDate = approvedDate;
                    rhi.PendingEnterdUpdatedDate = DateTime.Now;
                    rhi.PendingEnterdUpdatedBy = enteredBy;
                    break;
                case "R":
                    rhi.RevokedDate = approvedDate;
                    rhi.RevokedOfficial = string.IsNullOrWhiteSpace(approvingOfficial) ? null : approvingOfficial;
                    rhi.RevokedEnterdUpdatedDate = DateTime.Now;
                    rhi.RevokedEnterdUpdatedBy = enteredBy;
                    break;
                // The E case stores the caller's date as its entered/updated date and does not
                // record the current time.
                case "E":
                    rhi.EieEnterdUpdatedDate = approvedDate;
                    rhi.EieEnterdUpdatedBy = enteredBy;
                    break;
            }

            // These three are set for every code, so the reason and status always reflect the
            // latest call.
            rhi.Patient = this;
            rhi.ReasonForRhi = !string.IsNullOrWhiteSpace(rhiReason) ? rhiReason : null;
            rhi.Status = status;
        }

        /// <summary>
        /// Appends a new question record on every call, so the list keeps a history. Access methods
        /// are attached only when a non-empty list is passed; otherwise InternetAccessMethod keeps
        /// the value the new question starts with.
        /// </summary>
        public virtual void ChangeInternetAccessQuestion(Person updatedBy, bool canYouAccessTheInternet, DateTime? internetAccessQuestionDate, List<AccessTheWebFrom> internetAccessMethods)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            // A missing question date defaults to the current date and time.
            var question = new InternectAccessQuestionDate { CanYouAccessTheInternet = canYouAccessTheInternet, InternetAccessQuestionDate = internetAccessQuestionDate ?? (internetAccessQuestionDate = DateTime.Now) };
            question.Patient = this;

            if (internetAccessMethods != null && internetAccessMethods.Count > 0)
            {
                question.InternetAccessMethod = new List<InternetAccessMethod>();
                internetAccessMethods.ForEach(method => { question.InternetAccessMethod.Add(new InternetAccessMethod { AccessMethod = method, InternectAccessQuestionDate = question }); });
            }
            InternectAccessQuestions.Add(question);
        }

        /// <summary>
        /// Makes EligibilityReasons match the given modifiers exactly, keyed by the modifier ID as
        /// an invariant-culture string in Ien. For example, stored Ien values "2" and "4" with
        /// input IDs 4 and 7 add "7", remove "2" and keep "4". The eligibility status itself is
        /// replaced outright. A null modifiers list throws.
        /// </summary>
        public virtual void ChangePatientEligibility(Person updatedBy, PatientEligibility eligibilityStatus, List<EligibilityModifiers> eligibilityModifiers)
        {
            PatientGarralin.LastUpdatedBy = updatedBy;
            EligibilityStatus = eligibilityStatus;
            if (EligibilityReasons == null)
            {
                EligibilityReasons = new List<EligibilityReason>();
            }

            // The query is lazy. Its existence check runs per modifier while the loop below is
            // adding, so a repeated ID in the input, such as 7 twice, is added only once.
            var eligibilityModifiersToAdd = eligibilityModifiers.Select(modifier =>
             new
             {
                 modifier,
                 obj = EligibilityReasons.FirstOrDefault(x => x.Ien == modifier.ID.ToString(CultureInfo.InvariantCulture))
             })
             .Where(s => s.obj == null).Select(s => s.modifier);

            foreach (var eligibilityModifier in eligibilityModifiersToAdd)
            {
                // The Id joins the patient Id and the modifier ID with "||". Ien holds the plain
                // ID text used for matching.
                EligibilityReasons.Add(new EligibilityReason { Patient = this, EligibilityModifier = eligibilityModifier, Id = this.Id + "||" + eligibilityModifier.ID, Ien = eligibilityModifier.ID.ToString(CultureInfo.InvariantCulture) });
            }

            // Stepping i back after a removal stops the loop from skipping the item that shifts
            // into the freed slot.
            for (int i = 0; i < EligibilityReasons.Count; i++)
            {
                EligibilityReason modifier = EligibilityReasons[i];
                if (eligibilityModifiers.FirstOrDefault(x => x.ID.ToString(CultureInfo.InvariantCulture) == modifier.Ien) == null)
                {
                    // The link back to the patient is cleared before the entry leaves the list.
                    modifier.Patient = null;
                    EligibilityReasons.Remove(modifier);
                    i--;
                }
            }
        }

        /// <summary>
        /// A null community changes nothing, not even LastUpdatedBy. Re-sending the current
        /// community with the same joining date also returns at once. Otherwise a joining date on
        /// or after the stored one makes the community current. An earlier date makes it current
        /// only when there is no current community. For example, with the current community joined
        /// at D2, a community joined at D1 before D2 only goes into history.
        /// </summary>
        public virtual void ChangePatientCommunity(Person updatedBy, Community community, DateTime joiningDate)
        {
            if (community != null)
            {
                if (community.Equals(CurrentCommunity) && joiningDate == CommunityJoiningDate)
                {
                    return;
                }

                if (CommunityJoiningDate <= joiningDate)
                {
                    CommunityJoiningDate = joiningDate;
                    CurrentCommunity = community;
                }
                else if (CurrentCommunity == null)
                {
                    CommunityJoiningDate = joiningDate;
                    CurrentCommunity = community;
                }

                // History is keyed by joining date. An entry already dated joiningDate has its
                // community replaced, so two communities with the same date cannot both be kept.
                var previousCommunity = PreviousCommunities.FirstOrDefault(x => x.IEN == joiningDate);
                if (previousCommunity != null)
                {
                    previousCommunity.Community = community;
                    previousCommunity.DateAddedToFile = DateTime.Today;
                }
                else
                {
                    var newCommunity = new PreviousCommunity
                                           {
                                               Community = community,
                                               Patient = this,
                                               IEN = joiningDate,
                                               DateMoved = joiningDate,
                                               DateAddedToFile = DateTime.Today
                                           };
                    PreviousCommunities.Add(newCommunity);
                }

                // LastUpdatedBy is stamped only on this path, after any early return.
                PatientGarralin.LastUpdatedBy = updatedBy;
                // A 45-character name keeps its first 30 characters, and a null name stores null.
                if (community.Name != null && community.Name.Length > 30)
                {
                    PatientGarralin.CurrentCommunityText = community.Name.Substring(0, 30);
                }
                else
                {
                    PatientGarralin.CurrentCommunityText = community.Name;
                }
            }
        }

        /// <summary>
        /// Syncs up duplicated properties either in the GARRALIN file or on  the patient object itself
        /// </summary>
        public virtual void OnSaveOrUpdate()
        {
            // Copies patient-side values into the GARRALIN record, skipping each source object
            // that is null. Parent names go the other way, from the GARRALIN record into the
            // backing fields. Every save ends by setting the updated date to today.
            if (Address != null)
            {
                this.PatientGarralin.NonUsZipCode = Address.NonUsZipCode;
                this.PatientGarralin.OtherPhone = Address.PhoneNumber;
            }

            if (NextOfKin != null)
            {
                this.PatientGarralin.NextOfKinRelationToPatient = NextOfKin.Relationship;
            }

            if (EmergencyContact != null)
            {
                this.PatientGarralin.EmergencyContactRelationToPatient = EmergencyContact.Relationship;
            }

            if (Veteran != null)
            {
                this.PatientGarralin.DateVaCardCopyObtained = Veteran.DateVaCardCopyObtained;
                this.PatientGarralin.ValidVaCard = Veteran.ValidVaCard;
                this.PatientGarralin.DescriptionOfVaDisability = Veteran.DescriptionOfVaDisability;
                // VaInfoUpdated is pushed to the GARRALIN record here but is not copied back in OnLoad.
                this.PatientGarralin.VaInfoUpdated = Veteran.VaInfoUpdated;
            }

            if (Demographics != null)
            {
                PatientGarralin.DemographicsEmploymentStatus = Demographics.EmploymentStatus;
                PatientGarralin.DemographicsEmployer = Demographics.Employer;
                PatientGarralin.DemographicsBeneficiary = Demographics.Beneficiary;
            }

            // Only a present Father refreshes the stored name. If Father is null, FathersName
            // keeps its last value, which OnLoad can later use to rebuild the Parent.
            if (PatientGarralin.Father != null)
            {
                this.FathersName = PatientGarralin.Father.Name;
            }

            if (PatientGarralin.Mother != null)
            {
                this.MothersMaidenName = PatientGarralin.Mother.Name;
            }

            // Date only: any time of day set earlier, such as by ChangePatientDeathInfo, is
            // replaced here.
            PatientGarralin.UpdatedOn = DateTime.Today;
            PatientGarralin.UpdateTimeStamp(PatientGarralin.UpdatedOn);
        }

        /// <summary>
        /// Synchronizes fields that exist in the VistA.GARRALIN file with composite properties in the patient entity
        /// </summary>
        public virtual void OnLoad()
        {
            // Pulls GARRALIN values into the patient-side objects, but only into those that
            // already exist; a missing Address or Veteran is not created.
            if (this.Address != null)
            {
                Address.NonUsZipCode = PatientGarralin.NonUsZipCode;
                Address.PhoneNumber = PatientGarralin.OtherPhone;
            }

            if (NextOfKin != null)
            {
                this.NextOfKin.Relationship = PatientGarralin.NextOfKinRelationToPatient;
            }

            if (EmergencyContact != null)
            {
                this.EmergencyContact.Relationship = PatientGarralin.EmergencyContactRelationToPatient;
            }

            if (Veteran != null)
            {
                Veteran.DateVaCardCopyObtained = PatientGarralin.DateVaCardCopyObtained;
                Veteran.ValidVaCard = PatientGarralin.ValidVaCard;
                Veteran.DescriptionOfVaDisability = PatientGarralin.DescriptionOfVaDisability;
            }

            if (Demographics != null)
            {
                Demographics.EmploymentStatus = PatientGarralin.DemographicsEmploymentStatus;
                Demographics.Employer = PatientGarralin.DemographicsEmployer;
                Demographics.Beneficiary = PatientGarralin.DemographicsBeneficiary;
            }

            // A blank stored name creates no Parent, so an absent father stays null.
            if (!string.IsNullOrWhiteSpace(FathersName))
            {
                if (PatientGarralin.Father == null)
                {
                    PatientGarralin.Father = new Parent();
                }

                PatientGarralin.Father.Name = FathersName;
            }

            if (!string.IsNullOrWhiteSpace(MothersMaidenName))
            {
                if (PatientGarralin.Mother == null)
                {
                    PatientGarralin.Mother = new Parent();
                }

                PatientGarralin.Mother.Name = this.MothersMaidenName;
            }
        }

        /// <summary>
        /// Left empty: no work is done after an update.
        /// </summary>
        public virtual void OnPostUpdate()
        {
        }

        /// <summary>
        /// TribalMembership and its OtherTribes list must already exist, because both are read
        /// without a null check. An Id with no match leaves the list unchanged.
        /// </summary>
        public virtual void RemoveOtherTribe(Person lastUpdatedBy, string tribeId)
        {
            PatientGarralin.LastUpdatedBy = lastUpdatedBy;

            OtherTribe otherTribe = TribalMembership.OtherTribes.Where(x => x.Id != null).FirstOrDefault(x => x.Id == tribeId);

            if (otherTribe != null)
            {
                TribalMembership.OtherTribes.Remove(otherTribe);
            }
        }

        /// <summary>
        /// Returns whether or not a patient is a minor based on the date of birth.
        /// </summary>
        /// <returns><c>True</c> if patient is a minor</returns>
        public virtual bool IsMinor()
        {
            // True when the birth date is later than 18 years before now. For example, someone
            // born 17 years ago is a minor, and someone born 19 years ago is not. A patient
            // without demographics is never a minor.
            return Demographics != null && Demographics.DateOfBirth.IsAfter(18.Years().Ago());
        }

        /// <summary>
        /// Returns whether or not the patient's parents (if there are any) are employeed
        /// </summary>
        /// <returns><c>True</c> if the patient's parent is employed</returns>
        public virtual bool ParentsAreEmployed()
        {
            // && binds tighter than ||, so either parent alone having an employer makes this true.
            return Mother != null && Mother.Employer != null || Father != null && Father.Employer != null;
        }

        /// <summary>
        /// If the record is not deceased and has been updated within the given number of years at the facility.
        /// </summary>
        /// <param name="facility">IEN or Code of the facility.</param>
        /// <param name="years">The years to consider when a record is active.  Default is 3.</param>
        /// <returns><c>True</c> if the record is active.</returns>
        public virtual bool RecordIsActive(string facility, int years = 3)
        {
            // Active means all three hold: no death record, an updated date strictly after today
            // minus the given years, and at least one health record whose facility Id equals the
            // argument and whose Status is null. With the default of 3, a record updated 4 years
            // ago is inactive whatever its health records say.
            if (this.Death == null)
            {
                if (this.UpdatedOn.IsAfter(DateTime.Today.AddYears(-years)))
                {
                    return HealthRecords != null && HealthRecords.Any(x => x.Facility.Id == facility && x.Status == null);
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Checks if the patience is eligible based on if the status indicates that they are eligible
        /// </summary>
        /// <returns>True if <c>EligibilityStatus</c> is not null and is not 'I'</returns>
        public virtual bool IsEligibile()
        {
            // A missing status counts as not eligible. Only an Id of "I" excludes a patient who
            // has one.
            return EligibilityStatus != null && EligibilityStatus.Id != "I";
        }

        /// <summary>
        /// Checks if the patient is considered employed.
        /// </summary>
        /// <returns>False if there is no employment status or its code is 3, 5 or 9.  True otherwise.</returns>
        public virtual bool IsEmployed()
        {
            if (Demographics == null)
            {
                return false;
            }

            if (Demographics.EmploymentStatus == null)
            {
                return false;
            }

            // Any status Id other than the three listed counts as employed.
            return Demographics.EmploymentStatus.Id != "3" && Demographics.EmploymentStatus.Id != "5" && Demographics.EmploymentStatus.Id != "9";
        }

        /// <summary>
        /// Gets the patients current LanguageEntry
        /// </summary>
        public virtual PatientLanguagesEntry GetEffectiveLanguageEntry()
        {
            // Takes the last entry in list order. AddOtherLanguages instead picks the entry with
            // the latest date, so the two agree only while entries are added in date order.
            return PatientGarralin.LanguagesEntries.LastOrDefault();
        }

        /// <summary>
        /// Gets the patients current homeless status
        /// </summary>
        public virtual HomelessStatusQuestion GetEffectiveHomelessStatus()
        {
            // Returns null when no homeless status answers exist.
            return this.HomelessStatusQuestions.LastOrDefault();
        }

        /// <summary>
        /// Gets the patients current migrant worker status
        /// </summary>
        public virtual MigrantWorkerQuestion GetEffectiveMigrantStatus()
        {
            // Returns null when no migrant worker answers exist.
            return this.MigrantWorkerQuestions.LastOrDefault();
        }

        public virtual bool IsNative()
        {
            // Missing demographics or a missing beneficiary also returns true; only a beneficiary
            // Id other than "1" returns false.
            return this.Demographics == null || this.Demographics.Beneficiary == null || this.Demographics.Beneficiary.Id == "1";
        }

        /// <summary>
        /// Merges by race Id. Races new to the patient are added, existing ones get the incoming
        /// collection method, and stored ones absent from the input, or with no race, are removed
        /// and unlinked. For example, stored R1 and R2 with input R2 and R3 gives R2 (updated) and
        /// R3. Every input item must have a non-null Race.
        /// </summary>
        public virtual void ChangeRaceInformation(Person lastUpdatedBy, List<RaceInformationEntity> raceInformations)
        {
            this.PatientGarralin.LastUpdatedBy = lastUpdatedBy;

            if (RaceInformations == null)
            {
                RaceInformations = new List<RaceInformationEntity>();
            }

            foreach (var raceInfo in raceInformations)
            {
                // adding new races
                var existingRaceInEntity = RaceInformations.FirstOrDefault(x => x.Race != null && x.Race.Id == raceInfo.Race.Id);
                if (existingRaceInEntity == null)
                {
                    RaceInformations.Add(new RaceInformationEntity
                    {
                        Patient = this,
                        IEN = raceInfo.Race.Id,
                        Race = raceInfo.Race,
                        CollectionMethod = raceInfo.CollectionMethod
                    });
                }
                else { existingRaceInEntity.CollectionMethod = raceInfo.CollectionMethod; }
            }

            // deleting the racese which has be unselected
            for (int i = 0; i < RaceInformations.Count; i++)
            {
                // Stepping i back after each removal keeps the next item from being skipped when
                // the list shifts.
                var raceinfo = RaceInformations[i];
                if (raceinfo.Race == null)
                {
                    RaceInformations.Remove(raceinfo);
                    raceinfo.Patient = null;
                    i--;
                }
                else if (raceInformations.FirstOrDefault(x => raceinfo.Race != null && x.Race.Id.ToString(CultureInfo.InvariantCulture) == raceinfo.Race.Id) == null)
                {
                    raceinfo.Patient = null;
                    RaceInformations.Remove(raceinfo);
                    i--;
                }
            }
        }

        /// <summary>
        /// Same merge as ChangeRaceInformation, keyed by ethnicity Id. Matches get the incoming
        /// collection method, new ethnicities are added, and stored ones that are missing or absent
        /// from the input are removed and unlinked.
        /// </summary>
        public virtual void ChangeEthnicityInformation(Person lastUpdatedBy, List<EthnicityInformationEntity> ethnicityInformations)
        {
            PatientGarralin.LastUpdatedBy = lastUpdatedBy;

            if (EthnicityInformations == null)
            {
                EthnicityInformations = new List<EthnicityInformationEntity>();
            }

            foreach (var ethinicityInfo in ethnicityInformations)
            {
                // adding new ethnicities
                var existingethnicityIndEntity = EthnicityInformations.FirstOrDefault(x => x.Ethnicity != null && x.Ethnicity.Id == ethinicityInfo.Ethnicity.Id);
                if (existingethnicityIndEntity == null)
                {
                    EthnicityInformations.Add(new EthnicityInformationEntity
                    {
                        Patient = this,
                        IEN = ethinicityInfo.Ethnicity.Id,
                        Ethnicity = ethinicityInfo.Ethnicity,
                        EthnicityCollectionMethod = ethinicityInfo.EthnicityCollectionMethod
                    });
                }
                else { existingethnicityIndEntity.EthnicityCollectionMethod = ethinicityInfo.EthnicityCollectionMethod; }
            }

            // deleting the ethnicities which have been unselected
            for (int i = 0; i < EthnicityInformations.Count; i++)
            {
                // As in the race loop, i is stepped back after each removal so no item is skipped.
                var ethnicityInfo = EthnicityInformations[i];
                if (ethnicityInfo.Ethnicity == null)
                {
                    EthnicityInformations.Remove(ethnicityInfo);
                    ethnicityInfo.Patient = null;
                    i--;
                }
                else if (ethnicityInformations.FirstOrDefault(x => ethnicityInfo.Ethnicity != null && x.Ethnicity.Id.ToString(CultureInfo.InvariantCulture) == ethnicityInfo.Ethnicity.Id) == null)
                {
                    ethnicityInfo.Patient = null;
                    EthnicityInformations.Remove(ethnicityInfo);
                    i--;
                }
            }
        }

        /// <summary>
        /// Records portal access and handout events keyed by exact date, with no LastUpdatedBy
        /// stamp. The two dates are handled independently, so either may be null. An access date
        /// already present only has its Access flag updated. A handout date is added once and never
        /// duplicated.
        /// </summary>
        public virtual void ChangePhrAccess(DateTime? phrAccessDate, bool access, DateTime? phrHandoutDate)
        {
                if (phrAccessDate != null)
                {
                    // Built before the lookup and used only when no entry has this access date.
                    // Both IEN and the access date hold the same value.
                    var phrAccessInfoToAdd = new PhrAccessEntity { Patient = this.PatientGarralin, IEN = phrAccessDate.Value, Access = access, PhrAccessDate = phrAccessDate.Value };
                    if (this.PatientGarralin.PhrAccessHistory.Count > 0)
                    {
                        // Only a missing date reaches the Add below; when that date already has an
                        // entry, its Access flag is updated in place. A handout date passed in the
                        // same call is still recorded below.
                        var phrAccessInfo = this.PatientGarralin.PhrAccessHistory.FirstOrDefault(x => x.PhrAccessDate == phrAccessDate);
                        if (phrAccessInfo != null)
                        {
                            if (phrAccessInfo.Access != access)
                            {
                                phrAccessInfo.Access = access;
                            }
                        }
                        else
                        {
                            this.PatientGarralin.PhrAccessHistory.Add(phrAccessInfoToAdd);
                        }
                    }
                    else
                    {
                        this.PatientGarralin.PhrAccessHistory.Add(phrAccessInfoToAdd);
                    }
                }

                // Handout entries are always stored with Handout set to true. An existing entry
                // for the same date blocks a second one.
                if (phrHandoutDate != null && !this.PatientGarralin.PhrHandoutHistory.Any(x => x.PhrHandoutDate == phrHandoutDate.Value))
                {
                    var phrHandout = new PhrHandoutEntity { Patient = this.PatientGarralin, PhrHandoutDate = phrHandoutDate.Value, IEN = phrHandoutDate.Value, Handout = true };
                    this.PatientGarralin.PhrHandoutHistory.Add(phrHandout);
                }
        }

        /// <summary>
        /// Removes at most one access entry and one handout entry, each matched by exact date. A
        /// date with no match leaves its list unchanged. LastUpdatedBy is not stamped here.
        /// </summary>
        public virtual void RemovePhrAccess(DateTime? phrAccessDate, DateTime? phrHandoutDate)
        {
            if (phrAccessDate != null)
            {
                var phrAccessinfoToRemove = PatientGarralin.PhrAccessHistory.FirstOrDefault(x => x.PhrAccessDate == phrAccessDate);
                if (phrAccessinfoToRemove != null)
                {
                    this.PatientGarralin.PhrAccessHistory.Remove(phrAccessinfoToRemove);
                }
            }

            if (phrHandoutDate != null)
            {
                var handoutToRemove = this.PatientGarralin.PhrHandoutHistory.FirstOrDefault(x => x.PhrHandoutDate == phrHandoutDate);
                if (handoutToRemove != null)
                {
                    this.PatientGarralin.PhrHandoutHistory.Remove(handoutToRemove);
                }
            }
        }
    }
}
