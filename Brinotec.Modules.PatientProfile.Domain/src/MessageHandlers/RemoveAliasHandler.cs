/*
 * Removes an alias from a patient for a bus message. It saves the patient, raises a
 * patient-updated event and replies with the patient id.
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
    public class RemoveAliasHandler : IMessageHandler<RemoveAlias>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public RemoveAliasHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(RemoveAlias message)
        {
            // A blank Person is used when the request has no user. Unlike the legal-name and
            // legal-document handlers, RemoveAlias never receives null here.
            var user = new Person();
            if (context.User != null)
            {
                user = repository.GetById<Person>(context.User.Value.ToString());
            }

            // PatientId must be numeric text, or long.Parse throws before anything changes.
            var patient = repository.GetById<Patient>(long.Parse(message.PatientId));
            patient.RemoveAlias(user, message.Alias);
            repository.SaveChanges(patient);
            DomainEvents.Raise(new PatientUpdatedEvent
            {
                PatientId = message.PatientId
            });

            // The reply payload is the patient id as text.
            var response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Success, null);
            bus.Reply(response);
        }
    }
}
