/*
 * Handles ChangeEmergencyContactForPatient by updating a patient's emergency contact name,
 * relationship and address on behalf of the requesting user's Person. It then raises
 * PatientUpdatedEvent and replies with the patient's Id. The patient may be saved twice: once when
 * the contact's name changes, and again after the address is applied.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangeEmergencyContactForPatientHandler : IMessageHandler<ChangeEmergencyContactForPatient>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangeEmergencyContactForPatientHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangeEmergencyContactForPatient message)
        {
            var patient = repository.LoadById<Domain.Patient>(long.Parse(message.PatientId));
            // With no user in the context, an empty Person is used; otherwise the Person is
            // fetched by context.User.ToString().
            var person = new Person();
            if (context.User != null)
            {
                person = repository.GetById<Person>(context.User.ToString());
            }

            // An empty RelationShipId passes a null relationship to both change calls below.
            var relationship = string.IsNullOrEmpty(message.RelationShipId)? null : repository.LoadById<Relationship>(message.RelationShipId);
            
            // Only an existing contact with a different name triggers this first change, which
            // passes a null address and saves. string.Equals is ordinal and case-sensitive, so
            // changing "Smith" to "smith" counts as a different name. With no current contact,
            // this step is skipped.
            if (patient.EmergencyContact != null && !string.Equals(patient.EmergencyContact.Name, message.Name))
            {
                patient.ChangeEmergencyContact(person, message.Name, relationship, null);
                repository.SaveChanges(patient);
            }

            var address = new Domain.Address()
            {
                StreetLine1 = message.StreetAddressLine1,
                StreetLine2 = message.StreetAddressLine2,
                StreetLine3 = message.StreetAddressLine3,
                State = string.IsNullOrEmpty(message.StateId) ? null : repository.LoadById<State>(message.StateId),
                City = message.City,
                ZipCode = message.ZipCode,
                PhoneNumber = message.PhoneNumber,
                WorkPhone = message.WorkPhone
            };

            // This second call runs in every case, with the same name and relationship plus the
            // address built above, and the patient is then saved again.
            patient.ChangeEmergencyContact(person, message.Name, relationship, address);
            repository.SaveChanges(patient);

            DomainEvents.Raise<PatientUpdatedEvent>(new PatientUpdatedEvent { PatientId = message.PatientId });

            var response = new MessageResponse(message.MessageId, patient.Id.ToString());
            bus.Reply(response);
        }
    }
}
