/*
 * Updates a patient's PHR access and handout dates. When the patient is found, it applies
 * ChangePhrAccess, saves, raises PatientUpdatedEvent and replies with the patient id; otherwise it
 * only replies.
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
    public class ChangePhrAccessAndReminderInfoHandler : IMessageHandler<ChangePhrAccessAndReminderInfo>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangePhrAccessAndReminderInfoHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangePhrAccessAndReminderInfo message)
        {
            //get the patient
            var targetPatient = !string.IsNullOrEmpty(message.PatientId) ? repository.GetById<Patient>(long.Parse(message.PatientId)) : null;

            // An empty PatientId skips the lookup, and a lookup that returns null is treated the
            // same way.
            if (targetPatient != null)
            {
                // A null PhrAccess counts as false.
                targetPatient.ChangePhrAccess(message.PhrAccessDate, message.PhrAccess.HasValue && message.PhrAccess.Value, message.PhrHandoutDate);

                repository.SaveChanges(targetPatient);

                DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

                var responseMessage = new MessageResponse(message.MessageId, targetPatient.Id.ToString(), ResponseType.Success);

                this.bus.Reply(responseMessage);
                // Returning here keeps the fallback reply below from being sent as a second reply.
                return;
            }

            //we get here it could not be found
            var responseMsg = new MessageResponse(message.MessageId, null, ResponseType.Success);

            // The not-found path still reports Success, with a null id and no save or event, so
            // callers can tell it apart only by the missing id.
            this.bus.Reply(responseMsg);
        }
    }
}
