/*
 * Sets a patient's next of kin, with a relationship and a newly built address, from a message. If
 * the patient already has a next of kin under a different name, the kin is first changed with a
 * null address and saved. It is then changed again with the new address and saved a second time.
 * Afterwards PatientUpdatedEvent is raised and the patient id is sent back.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangeNextOfKinHandler : IMessageHandler<ChangeNextOfKin>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangeNextOfKinHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangeNextOfKin message)
        {
            var patient = repository.GetById<Patient>(long.Parse(message.PatientId));
            var user = new Person();

            if (context.User.HasValue)
            {
                // When the request context has no user, the acting user stays a new Person object.
                user = repository.GetById<Person>(context.User.ToString());
            }
            // An empty RelationShipId passes a null relationship to both ChangeNextOfKin calls.
            var relationship = string.IsNullOrEmpty(message.RelationShipId) ? null : repository.LoadById<Relationship>(message.RelationShipId);
            // The name comparison is ordinal and case-sensitive, so a stored "NAME" against "Name"
            // takes this branch. An identical name, or a patient with no next of kin, skips the
            // branch and gives a single save.
            if (patient.NextOfKin != null && !string.Equals(patient.NextOfKin.Name, message.Name))
            {
                //change next of kin to null for the current patient.
                patient.ChangeNextOfKin(user, message.Name, relationship, null);
                repository.SaveChanges(patient);
            }

            // Create a new address for the next of kin about to be defined.
            var address = new Domain.Address()
                {
                    StreetLine1 = message.StreetAddressLine1,
                    StreetLine2 = message.StreetAddressLine2,
                    StreetLine3 = message.StreetAddressLine3,
                    State = string.IsNullOrEmpty(message.StateId) ? null : repository.GetById<State>(message.StateId),
                    City = message.City,
                    ZipCode = message.ZipCode,
                    PhoneNumber = message.PhoneNumber,
                    WorkPhone = message.WorkPhone
                };

            // Change the next of kin (give it the newly created address)
            patient.ChangeNextOfKin(user, message.Name, relationship, address);
            // This save runs for every message, after the optional first save above.
            repository.SaveChanges(patient);


            DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });

            MessageResponse response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Success);
            bus.Reply(response);
        }
    }
}
