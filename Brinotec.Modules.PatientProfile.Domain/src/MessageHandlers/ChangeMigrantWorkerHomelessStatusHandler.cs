/*
 * Updates a patient's migrant worker and homeless status answers from a single message. Handle
 * resolves the acting user and the patient, then looks up each of the four optional code values.
 * Each question is applied only when its status value resolves. The patient is then saved,
 * PatientUpdatedEvent is raised and the patient id is replied, even when neither question was
 * applied.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Common.Messages;
using NHibernate;
using NHibernate.Cache.Extensions.Exceptions;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangeMigrantWorkerHomelessStatusHandler : IMessageHandler<ChangeMigrantWorkerHomelessStatus>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangeMigrantWorkerHomelessStatusHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangeMigrantWorkerHomelessStatus message)
        {
            // When the request context has no user, a new Person object is passed as the acting
            // user instead of a stored one.
            var person = new Brinotec.Common.Models.Person();
            if (context.User.HasValue)
            {
                person = repository.GetById<Brinotec.Common.Models.Person>(context.User.Value.ToString());
            }
            Brinotec.Modules.PatientProfile.Domain.Domain.Patient patient = repository.GetById<Brinotec.Modules.PatientProfile.Domain.Domain.Patient>(long.Parse(message.PatientId));
            // Each of the four ids is optional: an empty or null id gives null without a
            // repository lookup.
            Brinotec.Modules.PatientProfile.Models.MigrantWorkerStatus migrantWorkerStatus = string.IsNullOrEmpty(message.MigrantWorkerStatusId) ? null : repository.GetById<Brinotec.Modules.PatientProfile.Models.MigrantWorkerStatus>(message.MigrantWorkerStatusId);
            Brinotec.Modules.PatientProfile.Models.MigrantWorkerType migrantWorkerType = string.IsNullOrEmpty(message.MigrantWorkerTypeId) ? null : repository.GetById<Brinotec.Modules.PatientProfile.Models.MigrantWorkerType>(message.MigrantWorkerTypeId);
            Brinotec.Modules.PatientProfile.Models.HomelessStatus homelessStatus = string.IsNullOrEmpty(message.HomelessStatusId) ? null : repository.GetById<Brinotec.Modules.PatientProfile.Models.HomelessStatus>(message.HomelessStatusId);
            Brinotec.Modules.PatientProfile.Models.HomelessType homelessType = string.IsNullOrEmpty(message.HomelessTypeId) ? null : repository.GetById<Brinotec.Modules.PatientProfile.Models.HomelessType>(message.HomelessTypeId);


            // The status value decides whether this question is applied, while the type may still
            // be null. With a migrant status id and an empty type id, ChangeMigrantWorkerQuestion
            // receives the status and a null type. A message carrying only a type id leaves the
            // migrant answer untouched.
            if (migrantWorkerStatus != null)
            {
                patient.ChangeMigrantWorkerQuestion(person, message.MigrantWorkerQuestionDate, migrantWorkerStatus, migrantWorkerType);
            }
            // Homeless answers follow the same rule on their own, so one message can update either
            // question, both or neither.
            if (homelessStatus != null)
            {
                patient.ChangeHomelessStatusQuestion(person, message.HomelessStatusQuestionDate, homelessStatus, homelessType);
            }
            repository.SaveChanges(patient);
            DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });
            var response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Success);
            bus.Reply(response);
        }

    }
}
