/*
 * Registers a patient from the full form, then fills in the rest of the record on the new patient.
 * Lookup entities for each optional id are resolved first. After the patient is created and saved,
 * demographics, race, ethnicity, health record, eligibility, tribe, community, address, languages
 * and veteran data are applied and saved together. Location of home is saved through its own
 * entity. A patient-registered event is raised and the new id is returned.
 */
using System.Collections.Generic;
using System.Globalization;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class RegisterPatientHandler : IMessageHandler<RegisterPatient>
    {
        private readonly IDomainRepository repository;
        private readonly IPatientProfileService patientProfileService;
        private readonly IBus bus;
        private readonly RequestContext context;
        public RegisterPatientHandler(IDomainRepository repository, IPatientProfileService patientProfileService, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.context = context;
            this.bus = bus;
            this.patientProfileService = patientProfileService;
        }

        public void Handle(RegisterPatient message)
        {
            var user = repository.LoadById<RegistrationUser>(context.User);
            // This needs a user on the request: reading Value on an empty nullable throws
            // InvalidOperationException.
            var createdByPerson = repository.LoadById<Person>(context.User.Value.ToString(CultureInfo.InvariantCulture));
            var facility = repository.LoadById<Facility>(message.DivisionId);
            var legalName = new Name { LastName = message.LastName, FirstName = message.FirstName, MiddleInitial = message.MiddleInitial, Suffix = message.Suffix };

            // An SSN of "P", in any letter case, is replaced in the message by a pseudo SSN
            // computed from the name and birth date.
            if (!string.IsNullOrEmpty(message.SocialSecurityNumber) && message.SocialSecurityNumber.Equals("P", System.StringComparison.CurrentCultureIgnoreCase))
            {
                message.SocialSecurityNumber = patientProfileService.GetPseudoSsn(legalName.FirstName, legalName.MiddleInitial, legalName.LastName, message.DateOfBirth);
            }
            
            // Unlike quick registration, the duplicate check always runs here. On a duplicate the
            // event is raised and the handler returns without saving or replying.
            if (patientProfileService.IsHRNDuplicate(message.HealthRecordNumber, message.DivisionId, string.Empty))
            {
                DomainEvents.Raise(new DuplicateHRNFound());
                return;
            }

            // Each optional lookup follows one rule: an empty id gives null and skips the
            // repository.
            var sex = string.IsNullOrEmpty(message.GenderId) ? null : repository.GetById<Sex>(message.GenderId);
            var maritalStatus = string.IsNullOrEmpty(message.MaritalStatusId) ? null : repository.GetById<MaritalStatus>(message.MaritalStatusId);
            var reasonForNoSsn = string.IsNullOrEmpty(message.ReasonForNoSsnId) ? null : repository.GetById<ReasonForNoSSN>(message.ReasonForNoSsnId);
            var birthState = string.IsNullOrEmpty(message.PlaceOfBirthStateId) ? null : repository.GetById<State>(message.PlaceOfBirthStateId);
            var beneficiary = string.IsNullOrEmpty(message.BeneficiaryId) ? null : repository.GetById<Beneficiary>(message.BeneficiaryId);
            var patientEligibility = string.IsNullOrEmpty(message.EligibilityStatusId) ? null : repository.GetById<PatientEligibility>(message.EligibilityStatusId);
            var tribe = string.IsNullOrEmpty(message.TribeOfMembershipId) ? null : repository.GetById<Tribe>(message.TribeOfMembershipId);
            var state = string.IsNullOrEmpty(message.StateId) ? null : repository.GetById<State>(message.StateId);
            var residence = string.IsNullOrEmpty(message.RxResidenceId) ? null : repository.GetById<PatientResidence>(message.RxResidenceId); //residence
            var communityOfResidence = string.IsNullOrEmpty(message.PresentCommunityId.ToString(CultureInfo.InvariantCulture)) ? null : repository.GetById<Community>(message.PresentCommunityId);
            var primaryLanguage = string.IsNullOrEmpty(message.PrimaryLanguageId) ? null : repository.GetById<Languages>(message.PrimaryLanguageId);

            // The patient is created and saved before any of the later changes are applied to it.
            var patient = user.RegisterPatient(legalName, message.DateOfBirth,
                                                    sex, patientProfileService, message.SocialSecurityNumber, reasonForNoSsn);
            repository.SaveChanges(patient);

            patient.ChangeDemographics(createdByPerson, message.DateOfBirth, maritalStatus,
                                       sex, null, message.PlaceOfBirthCity, birthState, beneficiary, message.LocationOfHome);

            // Each race entry maps a race id to an optional collection-method id. Example: { "R1":
            // "" } yields one entry with a null collection method. An entry whose race is empty or
            // null is dropped.
            var race = new List<RaceInformationEntity>();
            if (message.RaceInformation != null && message.RaceInformation.Count > 0)
            {
                foreach (var keyValuePair in message.RaceInformation)
                {
                    var raceEntity = string.IsNullOrEmpty(keyValuePair.Key) ? null : repository.GetById<Race>(keyValuePair.Key);
                    var collectionMethodEntity = string.IsNullOrEmpty(keyValuePair.Value) ? null : repository.GetById<RaceAndEthnicityCollectionMethod>(keyValuePair.Value);
                    if (raceEntity != null)
                    {
                        race.Add(new RaceInformationEntity { CollectionMethod = collectionMethodEntity, Race = raceEntity });
                    }
                }
            }
            // This is called even when the list is empty, so a form with no race data still passes
            // an empty list.
            patient.ChangeRaceInformation(createdByPerson, race);


            // Ethnicity entries follow the same rules as race: only entries with an ethnicity are
            // kept, and the collection method may be null.
            var ethnicity = new List<EthnicityInformationEntity>();
            if (message.EthnicityInformation != null && message.EthnicityInformation.Count > 0)
            {
                foreach (var keyValuePair in message.EthnicityInformation)
                {
                    var ethnicityEntity = string.IsNullOrEmpty(keyValuePair.Key) ? null : repository.GetById<Ethnicity>(keyValuePair.Key);
                    var collectionMethodEntity = string.IsNullOrEmpty(keyValuePair.Value) ? null : repository.GetById<RaceAndEthnicityCollectionMethod>(keyValuePair.Value);
                    if (ethnicityEntity != null)
                    {
                        ethnicity.Add(new EthnicityInformationEntity { EthnicityCollectionMethod = collectionMethodEntity, Ethnicity = ethnicityEntity });
                    }
                }
            }
            patient.ChangeEthnicityInformation(createdByPerson, ethnicity);

            patient.ChangeHealthRecord(createdByPerson, facility).ChangeNumber(patientProfileService, message.HealthRecordNumber, null, true);
            // Eligibility is set directly on the property and may be null when no id was sent.
            patient.EligibilityStatus = patientEligibility;

            patient.ChangeTribeOfMembership(createdByPerson, message.IndianBloodQuantum, tribe, message.TribeQuantum, message.TribalEnrollmentNumber);
            patient.ChangePatientCommunity(createdByPerson, communityOfResidence, message.PresentCommunityjoiningDate);
            patient.ChangeAddress(createdByPerson, message.StreetAddress, null, null, message.City, state, message.ZipCode, message.NonUsZipCode, message.WorkPhone, message.ResidencePhone, null);
            // The primary language fills both language arguments, stamped with the current local
            // time.
            patient.ChangePatientLanguages(createdByPerson, System.DateTime.Now, primaryLanguage, primaryLanguage, null, null);
            patient.ChangeVeteranServiceInfo(createdByPerson, message.IsVeteran);

            // One save persists every change made since the first save.
            repository.SaveChanges(patient);

            if (!string.IsNullOrEmpty(message.LocationOfHome))
            {
                // Location of home is a separate entity loaded by the patient's numeric id and
                // saved on its own. It is touched only when text was supplied.
                var patientLocationOfHome = repository.LoadById<PatientLocationOfHome>(long.Parse(patient.Id.ToString()));
                patientLocationOfHome.ChangeLocationOfHome(message.LocationOfHome);
                repository.SaveChanges(patientLocationOfHome);
            }

            // The event is raised only after every save has run.
            DomainEvents.Raise(new PatientRegisteredEvent
                                   {
                                       PatientId = patient.Id.ToString()
                                   });

            var response = new MessageResponse(message.MessageId, patient.Id.ToString(CultureInfo.InvariantCulture),
                                               ResponseType.Success);
            bus.Reply(response);
        }
    }
}
