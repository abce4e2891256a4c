/*
 * Updates one item on a clinic's waiting list. Optional priority, reason and provider references
 * are loaded by id, and the clinic's waiting list id is resolved through the availability service.
 * The list aggregate then applies the changes and is saved. The reply carries the updated item's
 * id, or null when the clinic has no waiting list.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Services;
using Person = Brinotec.Common.Models.Person;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class UpdateWaitingListItemHandler : IMessageHandler<UpdateWaitingListItem>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        private readonly IAppointmentAvailability service;

        public UpdateWaitingListItemHandler(IDomainRepository repository, IBus bus, RequestContext context, IAppointmentAvailability service)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.service = service;
        }

        public void Handle(UpdateWaitingListItem message)
        {
            // An empty id leaves the reference null. These references use LoadById, while the list
            // itself is fetched with GetById.
            WaitingListPriority priority = !string.IsNullOrEmpty(message.PriorityId) ? repository.LoadById<WaitingListPriority>(message.PriorityId) : null;
            WaitingListReason reason = !string.IsNullOrEmpty(message.ReasonAddedToListId) ? repository.LoadById<WaitingListReason>(message.ReasonAddedToListId) : null;
            Person provider = !string.IsNullOrEmpty(message.ProviderId) ? repository.LoadById<Person>(message.ProviderId) : null;

            long waitingListId = service.GetWaitingListId(message.ClinicId);
            // An id of 0 is treated as no waiting list for the clinic.
            if (waitingListId != 0)
            {
                var waitingList = repository.GetById<ResourceWaitingList>(waitingListId);
                var addedEntity = waitingList.UpdateWaitingListItem(message.WaitingListIemId, priority, reason, provider, message.RecallDate);
                repository.SaveChanges(waitingList);

                // Comments are set on the returned item after the first save and saved again, so
                // empty comments leave the existing ones untouched.
                if (!string.IsNullOrEmpty(message.Comments))
                {
                    addedEntity.Comments = message.Comments;
                    repository.SaveChanges(waitingList);
                }

                bus.Reply(new MessageResponse(message.MessageId, addedEntity.Id));
                return;
            }
            else
            {
                bus.Reply(new MessageResponse(message.MessageId, null));
            }
        }

    }
}
