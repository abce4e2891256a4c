/*
 * Handles AddPrfAssignment by resolving each optional reference in the message and building a new
 * flag assignment. The assignment ties a patient to a local or national flag, with status, owning
 * and originating sites, review date and narrative. After the save it raises PrfAssignmentAdded
 * and then PatientUpdatedEvent, and replies with the assignment's Id.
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
    /// <summary>
    /// Handler for AddPrfAssignment message.
    /// </summary>
    public class AddPrfAssignmentMessageHandler : IMessageHandler<AddPrfAssignment>
    {
        private readonly IBus bus;
        private readonly IDomainRepository repository;
        private readonly RequestContext context;

        public AddPrfAssignmentMessageHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(AddPrfAssignment message)
        {
            // A null, empty or whitespace PatientId leaves the patient null. Otherwise the patient
            // is looked up as Common.Models.Patient by its string id, without parsing.
            var patient = !string.IsNullOrWhiteSpace(message.PatientId)
                              ? repository.GetById<Common.Models.Patient>(message.PatientId)
                              : null;

            // Either flag may be absent; each lookup runs only when its nullable id has a value.
            var localFlagEntity = message.LocalFlagId.HasValue ? repository.GetById<PrfLocalFlagEntity>(message.LocalFlagId) : null;

            var nationalFlagEntity = message.NationalFlagId.HasValue ? repository.GetById<PrfNationalFlagEntity>(message.NationalFlagId) : null;

            // A site id of 0 stands for no site, so 0 yields null without a lookup.
            var assignmentSource = message.OwnerSiteId != 0 ? repository.GetById<Common.Institution>(message.OwnerSiteId) : null;

            var originatingSource = message.OriginatingSiteId != 0 ? repository.GetById<Common.Institution>(message.OriginatingSiteId) : null;

            var prfAssignmentEntity = new PrfAssignmentEntity();
            prfAssignmentEntity.AssignPatientRecordFlag(patient, localFlagEntity, nationalFlagEntity, message.Status, assignmentSource, originatingSource, message.ReviewDate, message.AssignmentNarrative);

            // The history comments and approver id go only into the PrfAssignmentAdded event, not
            // into the entity. PatientUpdatedEvent is raised even when PatientId is blank.
            repository.SaveChanges(prfAssignmentEntity);

            //Raise a PrfAssignmentAdded Events.
            DomainEvents.Raise(new PrfAssignmentAdded() { PrfAssignmentId = prfAssignmentEntity.Id, Comments= message.HistoryComments, ApproverId=message.ApproverId });

            //Raise a PatientUpdated Event.
            DomainEvents.Raise<PatientUpdatedEvent>(new PatientUpdatedEvent() { PatientId = message.PatientId });

            var reply = new MessageResponse(message.MessageId, prfAssignmentEntity.Id.ToString());
            bus.Reply(reply);
        }
    }
}
