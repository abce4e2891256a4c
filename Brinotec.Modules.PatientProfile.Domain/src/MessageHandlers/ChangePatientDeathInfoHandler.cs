/*
 * Records death details for a patient: the dates, certificate number, preliminary cause, state of
 * death and an underlying cause held as an ICD diagnosis. Handle resolves the acting user and
 * looks up the optional state and diagnosis. It applies all values in one ChangePatientDeathInfo
 * call, saves, raises PatientUpdatedEvent and replies with the patient id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Domain.Events;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangePatientDeathInfoHandler : IMessageHandler<ChangePatientDeathInfo>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangePatientDeathInfoHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangePatientDeathInfo message)
        {
            // When the request context has no user, a new Person object is passed as the acting
            // user.
            var person = new Person();
            if (context.User.HasValue)
            {
                person = repository.GetById<Person>(context.User.Value.ToString());
            }
            var entity = repository.GetById<Patient>(long.Parse(message.PatientId));
            // An empty StateOfDeathId or UnderlyingCauseOfDeathId passes null for that value
            // without a repository lookup.
            var state = string.IsNullOrEmpty(message.StateOfDeathId) ? null : repository.GetById<State>(message.StateOfDeathId);
            var underlyingCauseOfDeath = string.IsNullOrEmpty(message.UnderlyingCauseOfDeathId) ? null : repository.GetById<IcdDiagnosis>(message.UnderlyingCauseOfDeathId);
            
            entity.ChangePatientDeathInfo(person, message.DateOfDeath, message.DeathCertificateNo, message.PreliminaryCauseOfDeath,
                message.PreliminaryDateOfDeath, state, underlyingCauseOfDeath);
            repository.SaveChanges(entity);

            // The event is raised only after the save returns, so if SaveChanges throws, neither
            // the event nor the reply is sent.
            DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });

            var response = new MessageResponse(message.MessageId, entity.Id.ToString(), ResponseType.Success);
            bus.Reply(response);
        }
    }
}
