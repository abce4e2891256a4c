/*
 * Clears a patient's PHR access using the access and handout dates from the message. It saves the
 * patient and raises a patient-updated event. The reply is success in every case, with the patient
 * id only when a patient was found.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class RemovePhrAccessAndHandoutHandler : IMessageHandler<RemovePhrAccessAndHandout>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        
        public RemovePhrAccessAndHandoutHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(RemovePhrAccessAndHandout message)
        {
            // An empty PatientId skips the lookup entirely and falls through to the reply with no
            // payload.
            var patient = !string.IsNullOrEmpty(message.PatientId) ? repository.GetById<Patient>(long.Parse(message.PatientId)) : null;
            if (patient != null)
            {
                patient.RemovePhrAccess(message.PhrAccessDate, message.PhrHandoutDate);
                repository.SaveChanges(patient);
                DomainEvents.Raise(new PatientUpdatedEvent
                {
                    PatientId = message.PatientId
                });

                // The early return after this reply prevents the no-payload reply below from also
                // being sent.
                var response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Success, null);
                bus.Reply(response);
                return;
            }

            // A request with no patient still gets a success reply, with a null payload.
            var defaultResponse = new MessageResponse(message.MessageId, null, ResponseType.Success, null);
            bus.Reply(defaultResponse);
        }
    }
}
