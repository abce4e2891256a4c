/*
 * Removes one legal name from a patient for a bus message. It saves the change, raises a
 * patient-updated event and replies with success and no payload.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class DeletePatientLegalNameHandler : IMessageHandler<DeletePatientLegalName>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public DeletePatientLegalNameHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(DeletePatientLegalName message)
        {
            // The acting person stays null when the request carries no user. The null is passed
            // straight to RemoveLegalName.
            var user = context.User != null ? repository.GetById<Person>(context.User.Value.ToString()) : null;
            // PatientId must be numeric text, or long.Parse throws before any change is made.
            var patient = repository.GetById<Patient>(long.Parse(message.PatientId));
            
            patient.RemoveLegalName(message.LegalNameId, user);
            // The change is saved before the event is raised and the reply is sent.
            repository.SaveChanges(patient);
            DomainEvents.Raise(new PatientUpdatedEvent
            {
                PatientId = message.PatientId
            });

            var response = new MessageResponse(message.MessageId, null, ResponseType.Success, null);
            bus.Reply(response);
        }
    }
}
