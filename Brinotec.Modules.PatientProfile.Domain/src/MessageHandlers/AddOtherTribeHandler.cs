/*
 * Handles AddOtherTribe by attaching an additional tribe and its quantum to a patient on behalf of
 * the requesting user's Person. It then saves the patient, raises PatientUpdatedEvent and replies
 * with the patient's Id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class AddOtherTribeHandler : IMessageHandler<AddOtherTribe>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public AddOtherTribeHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(AddOtherTribe message)
        {
            // Without a user in the request context, an empty Person is used; otherwise the Person
            // is looked up by context.User.ToString().
            var person = new Person();
            if (context.User != null)
            {
                person = repository.GetById<Person>(context.User.ToString());
            }

            var patient = repository.GetById<Domain.Patient>(long.Parse(message.PatientId));
            // The patient id is parsed to a long, while the tribe is looked up by its string id.
            // An empty TribeId gives an OtherTribe with a null Tribe, but the quantum is still
            // set.
            var tribe = string.IsNullOrEmpty(message.TribeId)  ? null : repository.GetById<Tribe>(message.TribeId);
            var otherTribe = new OtherTribe{ Tribe = tribe, TribeQuantum=message.TribeQuantum };

            patient.AddOtherTribe(person,otherTribe);

            repository.SaveChanges(patient);

            DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });

            var reply = new MessageResponse(message.MessageId, patient.Id.ToString());
            bus.Reply(reply);
        }
    }
}
