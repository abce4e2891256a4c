/*
 * Applies a personal-detail edit to a patient. It resolves every lookup referenced by id and
 * builds the eligibility-modifier, race and ethnicity lists. It then calls the patient's change
 * methods for eligibility, demographics, social security, ethnicity and race, saves once, and
 * raises events before replying. The sex already on the patient is captured before
 * ChangeDemographics, so PatientGenderChanged can follow PatientUpdatedEvent when it differs. A
 * social security number of "P" is replaced by a pseudo number from IPatientProfileService before
 * ChangeSocialSecurity runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangePatientPersonalDetailHandler : IMessageHandler<ChangePatientPersonalDetail>
    {
        private readonly IDomainRepository repository;
        private readonly IPatientProfileService patientProfileService;
        private readonly IBus bus;
        /// <summary>
        /// Supplies the caller; when User has no value, the change methods receive a new Person.
        /// </summary>
        private readonly RequestContext context;

        public ChangePatientPersonalDetailHandler(IDomainRepository repository, IBus bus, IPatientProfileService patientProfileService, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.patientProfileService = patientProfileService;
            this.context = context;
        }

        public void Handle(ChangePatientPersonalDetail message)
        {
            // changing person

            var changingPerson = new Person();

            if (context.User.HasValue)
            {
                changingPerson = repository.GetById<Person>(context.User.ToString());
            }

            // Additional information

            var sex = string.IsNullOrEmpty(message.SexId) ? null : repository.GetById<Sex>(message.SexId);
            // Like the sex lookup above, each single reference is null when its id is empty; only
            // EmployerId is parsed as long, so only it throws on non-numeric text.
            var maritalStatus = string.IsNullOrEmpty(message.MaritalStatusId) ? null : repository.GetById<MaritalStatus>(message.MaritalStatusId);
            var reasonForNoSsn = string.IsNullOrEmpty(message.ReasonForNoSsnId) ? null : repository.GetById<ReasonForNoSSN>(message.ReasonForNoSsnId);
            var ssnVerificationStatus = string.IsNullOrEmpty(message.SsnVerificationStatusId) ? null : repository.GetById<SSNVerificationStatus>(message.SsnVerificationStatusId);
            var birthState = string.IsNullOrEmpty(message.BirthStateId) ? null : repository.GetById<State>(message.BirthStateId);
            var employer = string.IsNullOrEmpty(message.EmployerId) ? null : repository.GetById<Employer>(long.Parse(message.EmployerId));
            var employmentStatus = string.IsNullOrEmpty(message.EmploymentStatusId) ? null : repository.GetById<EmploymentStatus>(message.EmploymentStatusId);
            var religion = string.IsNullOrEmpty(message.ReligiousPreferenceId) ? null : repository.GetById<Religion>(message.ReligiousPreferenceId);
            var beneficiary = string.IsNullOrEmpty(message.BeneficiaryId) ? null : repository.GetById<Beneficiary>(message.BeneficiaryId);
            var eligibilityStatus = string.IsNullOrEmpty(message.EligibilityStatusId)
                ? null
                : repository.GetById<PatientEligibility>(message.EligibilityStatusId);

            // Starts empty and stays empty when no reasons are sent, so ChangePatientEligibility
            // always receives a list, never null.
            var protosEligibilityModifiers = new List<EligibilityModifiers>();

            // Modifier Reason
            if (message.EligibilityModifierReason != null && message.EligibilityModifierReason.Count > 0)
            {
                foreach (var modifierReason in message.EligibilityModifierReason)
                {
                    // Convert.ToInt64 throws on non-numeric text; empty entries and lookups that
                    // come back null are skipped rather than added.
                    var eligibilityModifier = string.IsNullOrEmpty(modifierReason) ? null : repository.GetById<EligibilityModifiers>(Convert.ToInt64(modifierReason));

                    if (eligibilityModifier != null)
                    {
                        protosEligibilityModifiers.Add(eligibilityModifier);
                    }
                }
            }

            var raceInformation = new List<RaceInformationEntity>();

            if (message.RaceInformation != null && message.RaceInformation.Count > 0)
            {
                foreach (var race in message.RaceInformation)
                {
                    // Each entry pairs a race id (Key) with a collection-method id (Value). An
                    // entry is kept only when the race resolves; a missing collection method is
                    // stored as null.
                    var protosRace = string.IsNullOrEmpty(race.Key) ? null : repository.GetById<Race>(race.Key);
                    var collectionMethod = string.IsNullOrEmpty(race.Value) ? null : this.repository.GetById<RaceAndEthnicityCollectionMethod>(race.Value);

                    if (protosRace != null)
                    {
                        raceInformation.Add(new RaceInformationEntity
                        {
                            CollectionMethod = collectionMethod,
                            Race = protosRace
                        });
                    }
                }
            }

            var ethnicityInformation = new List<EthnicityInformationEntity>();

            if (message.EthnicityInformation != null && message.EthnicityInformation.Count > 0)
            {
                foreach (var ethnicity in message.EthnicityInformation)
                {
                    // Same rule as the race loop: the ethnicity is required and the collection
                    // method is optional.
                    var protosEthnicity = string.IsNullOrEmpty(ethnicity.Key) ? null : repository.GetById<Ethnicity>(ethnicity.Key);
                    var collectionMethod = string.IsNullOrEmpty(ethnicity.Value) ? null : this.repository.GetById<RaceAndEthnicityCollectionMethod>(ethnicity.Value);

                    if (protosEthnicity != null)
                    {
                        ethnicityInformation.Add(new EthnicityInformationEntity
                        {
                            EthnicityCollectionMethod = collectionMethod,
                            Ethnicity = protosEthnicity
                        });
                    }
                }
            }

            //get the patient
            var targetPatient = repository.GetById<Patient>(long.Parse(message.PatientId));

            // All lookups finish before any change method runs, so a bad id fails before the
            // patient is altered.
            targetPatient.ChangePatientEligibility(changingPerson, eligibilityStatus, protosEligibilityModifiers);

            // Must be taken before ChangeDemographics replaces the sex. The comparison is by
            // reference, so it is true whenever this instance is not the one already on the
            // patient, including a change to or from null.
            var sexChanged = !ReferenceEquals(targetPatient.Demographics.Sex, sex);

            targetPatient.ChangeDemographics(changingPerson, message.DateOfBirth, maritalStatus, sex, religion, message.BirthCity, birthState, beneficiary, null, employer, employmentStatus);

            // The check ignores case under the current culture, so "p" also matches. The pseudo
            // number is built from the name already stored on the patient and the DateOfBirth in
            // the message, and it overwrites the message field that is passed on below.
            if (!string.IsNullOrEmpty(message.SocialSecurityNumber) && message.SocialSecurityNumber.Equals("P", StringComparison.CurrentCultureIgnoreCase))
            {
                message.SocialSecurityNumber = patientProfileService.GetPseudoSsn(targetPatient.Name.FirstName, targetPatient.Name.MiddleInitial, targetPatient.Name.LastName, message.DateOfBirth);
            }
                

            // The profile service is handed to ChangeSocialSecurity along with the number, reason
            // and verification status.
            targetPatient.ChangeSocialSecurity(changingPerson, patientProfileService, message.SocialSecurityNumber, reasonForNoSsn, ssnVerificationStatus);
            targetPatient.ChangeEthnicityInformation(changingPerson, ethnicityInformation);
            targetPatient.ChangeRaceInformation(changingPerson, raceInformation);

            // One save covers every change made above.
            this.repository.SaveChanges(targetPatient);

            DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });

            // Raised only after the save and after PatientUpdatedEvent, and only when sexChanged
            // was set before the demographic change.
            if (sexChanged)
            {
                DomainEvents.Raise(new PatientGenderChanged() { PatientId = targetPatient.Id });
            }


            // The patient id is formatted with the invariant culture.
            var responseMessage = new MessageResponse(message.MessageId, targetPatient.Id.ToString(CultureInfo.InvariantCulture), ResponseType.Success);

            this.bus.Reply(responseMessage);
        }
    }
}
