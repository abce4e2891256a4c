/*
 * Removes one tribe, identified by TribeId, from a patient's other tribes. It saves the patient,
 * raises a patient-updated event and replies with the patient id.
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
    public class RemoveOtherTribeHandler : IMessageHandler<RemoveOtherTribe>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        
        public RemoveOtherTribeHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(RemoveOtherTribe message)
        {
            // A blank Person is the acting person when the request has no user. RemoveOtherTribe
            // therefore never receives null.
            var user = new Person();
            if (context.User != null)
            {
                user = repository.GetById<Person>(context.User.ToString());
            }

            // PatientId must be numeric text, or long.Parse throws before anything changes.
            var patient = repository.GetById<Patient>(long.Parse(message.PatientId));

            patient.RemoveOtherTribe(user, message.TribeId);
            // The save comes before the event and the reply, so both follow a stored change.
            repository.SaveChanges(patient);
            DomainEvents.Raise(new PatientUpdatedEvent
            {
                PatientId = message.PatientId
            });

            var response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Success, null);
            bus.Reply(response);
        }
    }
}
