/*
 * Handles an AddPatientToWaitingList message by turning each optional id into an entity, finding
 * or creating the resource's waiting list, adding the patient entry and replying with the new
 * entry's id. All lookups run first, then the list is chosen: a zero id from the availability
 * service leads to a fresh list built for the clinic named by ResourceId, otherwise the stored
 * list is loaded. The list is saved once after the add and a second time only when comments are
 * present, and the reply is sent after the saves.
 */
namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    using Messages;
    using Brinotec.Modules.Scheduling.Services;

    using Infrastructure.Core;
    using Infrastructure.Repository;
    using Brinotec.Modules.Scheduling.Domain.Domain;
    using Models;

    public class AddPatientToWaitingListHandler : IMessageHandler<AddPatientToWaitingList>
    {
        private readonly IDomainRepository repository;

        private readonly IBus bus;

        private readonly RequestContext context;

        private readonly IAppointmentAvailability service;

        public AddPatientToWaitingListHandler(IDomainRepository repository, IBus bus, RequestContext context, IAppointmentAvailability service)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.service = service;
        }

        public void Handle(AddPatientToWaitingList message)
        {
            // An empty id gives null instead of a lookup; PatientId, and ResourceId further down,
            // must parse as long or long.Parse throws.
            var patient = !string.IsNullOrEmpty(message.PatientId) ? this.repository.GetById<PatientEntity>(long.Parse(message.PatientId)) : null;
            var priority = !string.IsNullOrEmpty(message.PriorityId) ? this.repository.GetById<WaitingListPriority>(message.PriorityId) : null;
            var reasonAdded = !string.IsNullOrEmpty(message.ReasonAddedToListId) ? this.repository.GetById<WaitingListReason>(message.ReasonAddedToListId) : null;

            var provider = !string.IsNullOrEmpty(message.ProviderId) ? this.repository.GetById<Common.Models.Person>(message.ProviderId) : null;

            // The modifying user comes from the request context, not the message; with no user set
            // it stays null.
            var modifyingUser = this.context.User.HasValue ? this.repository.GetById<Common.Models.Person>(this.context.User.Value.ToString()) : null;

            // A zero id is taken to mean no list exists for this resource, so a new one is
            // created; any other value loads that list.
            var waitingListId = this.service.GetWaitingListId(message.ResourceId);
            ResourceWaitingList waitingList;
            if (waitingListId == 0)
            {
                var clinic = string.IsNullOrEmpty(message.ResourceId) ? null : this.repository.GetById<Clinic>(long.Parse(message.ResourceId));
                waitingList = new ResourceWaitingList().CreateWaitingList(clinic);
            }
            else
            {
                waitingList = this.repository.GetById<ResourceWaitingList>(waitingListId);
            }

            var patientWaitingList = waitingList.AddToWaitingList(patient, priority, modifyingUser, message.RecallDate, provider, reasonAdded);
            this.repository.SaveChanges(waitingList);

            // Comments are set on the returned entry after the first save, so the owning list must
            // be saved again for them to be stored.
            if (!string.IsNullOrEmpty(message.Comments))
            {
                patientWaitingList.Comments = message.Comments;
                this.repository.SaveChanges(waitingList);
            }

            this.bus.Reply(new Common.Messages.MessageResponse(message.MessageId, patientWaitingList.Id));
        }
    }
}
