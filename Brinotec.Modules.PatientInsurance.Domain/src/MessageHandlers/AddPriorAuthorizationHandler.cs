/*
 * Records a prior authorization for a patient. The handler loads the patient's prior authorization
 * aggregate, resolves the optional type, status and insurer, and adds the authorization. It then
 * adds each contact and each additional-days entry from the message, saving after every step.
 * Finally it applies the encounter notes and replies Ok with the authorization's id.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;


namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddPriorAuthorizationHandler : IMessageHandler<AddPriorAuthorization>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddPriorAuthorizationHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddPriorAuthorization message)
        {
            // PatientId is parsed as a long for this lookup and passed as a string to the Patient
            // lookup on the next line, so it must be numeric text.
            var patient = repository.GetById<PriorAuthPatient>(long.Parse(message.PatientId));
            var patientEntity = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<Patient>(message.PatientId);

            var patientPriorAuth = patient.GetPatientPriorAuthorization(patientEntity);

            var authTypeEntity = string.IsNullOrEmpty(message.AuthorizationTypeId) ? null : repository.GetById<AuthorizationType>(message.AuthorizationTypeId);
            var authStatusEntity = string.IsNullOrEmpty(message.AuthorizationStatusId) ? null : repository.GetById<AuthorizationStatus>(message.AuthorizationStatusId);

            var insurer = message.InsuranceCompanyId == null ? null : repository.GetById<Insurer>(message.InsuranceCompanyId);

            // A zero count and a missing count both become null, so 0 gives null and 3 gives 3.
            int? numberOfAuthorizations = null;
            if (message.NumberOfAuthorizations != null)
            {
                if (message.NumberOfAuthorizations.Value != 0)
                    numberOfAuthorizations = message.NumberOfAuthorizations.Value;
            }

            var priorAuth = patientPriorAuth.AddPriorAuthorization(message.EncounterDate, message.AdmissionVisitDate, authTypeEntity, insurer, message.AuthorizationDate, message.AuthorizationNumber, numberOfAuthorizations, message.ServiceCategory, authStatusEntity);
            repository.SaveChanges(patientPriorAuth);

            // For each contact, the authorization is saved right after the contact is added. Only
            // a contact that has notes gets them set afterwards, and that contact is then saved a
            // second time on its own.
            foreach (var addContact in message.Contacts)
            {
                var contact = priorAuth.AddAuthorizationContact(addContact.ContactDate, addContact.ContactPerson,null,null,null);
                repository.SaveChanges(priorAuth);
                if (!string.IsNullOrEmpty(addContact.ContactNotes))
                {
                    contact.ContactNotes = addContact.ContactNotes;
                    repository.SaveChanges(contact);
                }
            }

            // Additional-days entries follow the same pattern as contacts: add the entry, save the
            // authorization, then set and save the notes only when they are present.
            foreach (var addVisit in message.Visits)
            {
                var visit = priorAuth.AddAdditionalDaysAuthorized(addVisit.DateAuthObtained, addVisit.ReferenceNumber, addVisit.ContactPerson, addVisit.NumberOfAuthorizations);
                repository.SaveChanges(priorAuth);
                if (!string.IsNullOrEmpty(addVisit.AdditionalDaysNotes))
                {
                    visit.AdditionalDaysNotes = addVisit.AdditionalDaysNotes;
                    repository.SaveChanges(visit);
                }
            }

             // Encounter notes cause one more save only when they are non-empty; the authorization
             // itself was already saved above.
             if (!string.IsNullOrEmpty(message.EncounterNotes))
            {
                priorAuth.EncounterNotes = message.EncounterNotes;
                repository.SaveChanges(priorAuth);
            }
            var response = new MessageResponse(message.MessageId, priorAuth.Id, ResponseType.Ok);
            bus.Reply(response);
        }
    }
}
