/*
 * Handles AddAlias by adding an alias to a patient on behalf of the requesting user's Person, then
 * saving the patient, raising PatientUpdatedEvent and replying with the patient's Id.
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
    public class AddAliasHandler : IMessageHandler<AddAlias>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public AddAliasHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(AddAlias message)
        {
            // With no user in the request context, the alias is recorded against a fresh, empty
            // Person; otherwise the Person is looked up by the user's id as a string.
            var person = new Person();
            if (context.User != null)
            {
                person = repository.GetById<Person>(context.User.Value.ToString());
            }

            var patient = repository.GetById<Domain.Patient>(long.Parse(message.PatientId));
            patient.AddAlias(person, message.Alias);

            // The event and the reply follow the save, so a failing save raises neither.
            repository.SaveChanges(patient);

            DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });

            var reply = new MessageResponse(message.MessageId, patient.Id.ToString());
            bus.Reply(reply);
        }
    }
}
