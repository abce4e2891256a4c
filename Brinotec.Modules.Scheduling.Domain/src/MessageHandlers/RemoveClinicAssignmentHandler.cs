/*
 * Removes one user from a clinic's resource, using the message's ResourceId as the clinic key. A
 * ClinicConfigurationChanged event carrying both that key and the resource's own id is raised
 * before the clinic is saved, and the reply has no payload.
 */
using System;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Domain.Events;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class RemoveClinicAssignmentHandler : IMessageHandler<RemoveClinicAssignment>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;

        public RemoveClinicAssignmentHandler(IDomainRepository repository, IBus bus)
        {
            _repository = repository;
            _bus = bus;
        }

        public void Handle(RemoveClinicAssignment message)
        {
            // Convert.ToInt64 throws on a non-numeric ResourceId before anything is changed.
            Domain.Clinic clinic = _repository.GetById<Domain.Clinic>(Convert.ToInt64(message.ResourceId));

            clinic.Resource.RemoveResourceUser(message.UserId);

            DomainEvents.Raise(new ClinicConfigurationChanged() { ClinicId = message.ResourceId, ResourceId = clinic.Resource.Id.ToString() });
            _repository.SaveChanges(clinic);
            _bus.Reply(new MessageResponse(message.MessageId, null));
        }
    }
}
