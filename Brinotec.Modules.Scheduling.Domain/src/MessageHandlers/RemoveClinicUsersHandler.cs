/*
 * Removes several users from a clinic's resource in one request. The clinic is loaded by its
 * numeric id, and each ClinicUserId is passed to the resource's RemoveResourceUser.
 * ClinicConfigurationChanged is then raised with the clinic and resource ids, the clinic is saved,
 * and the reply carries the clinic id.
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
    public class RemoveClinicUsersHandler : IMessageHandler<RemoveClinicUsers>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;

        public RemoveClinicUsersHandler(IDomainRepository repository, IBus bus)
        {
            _repository = repository;
            _bus = bus;
        }

        public void Handle(RemoveClinicUsers message)
        {
            Domain.Clinic clinic = _repository.GetById<Domain.Clinic>(Convert.ToInt64(message.ClinicId));

            foreach (RemoveClinicUser user in message.ClinicUsers)
            {
                // Same per-user removal as RemoveClinicAssignmentHandler, applied once per entry
                // in message order.
                clinic.Resource.RemoveResourceUser(user.ClinicUserId);
            }

            DomainEvents.Raise(new ClinicConfigurationChanged() { ClinicId = message.ClinicId, ResourceId = clinic.Resource.Id.ToString() });
            _repository.SaveChanges(clinic);
            _bus.Reply(new MessageResponse(message.MessageId, clinic.Id.ToString()));
        }
    }
}
