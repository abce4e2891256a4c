/*
 * Removes one legal document from a patient for a bus message. It records the acting person, saves
 * the patient, announces the update and replies with success.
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
    public class DeletePatientLegalDocumentHandler : IMessageHandler<DeletePatientLegalDocument>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public DeletePatientLegalDocumentHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(DeletePatientLegalDocument message)
        {
            // The person is loaded only when the request has a user. Otherwise null is passed on
            // to the patient as the acting person.
            var user = context.User != null ? repository.GetById<Person>(context.User.Value.ToString()) : null;
            // A non-numeric PatientId makes long.Parse throw here, before anything is changed or
            // saved.
            var patient = repository.GetById<Patient>(long.Parse(message.PatientId));

            patient.RemoveLegalDocument(message.PatientLegalDocumentId, user);
            repository.SaveChanges(patient);
            // The update event is raised only after the save. Listeners that react to it work from
            // the stored state.
            DomainEvents.Raise(new PatientUpdatedEvent
            {
                PatientId = message.PatientId
            });

            // The reply carries no payload, only the message id and a success result.
            var response = new MessageResponse(message.MessageId, null, ResponseType.Success, null);
            bus.Reply(response);
        }
    }
}
