/*
 * Assigns a clinic's resource to a user from an AssignClinic message, raises
 * ClinicConfigurationChanged with the clinic id and the resource id, saves the clinic and sends a
 * reply carrying only the message id.
 */
namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    using System;

    using Brinotec.Modules.Scheduling.Domain.Domain;
    using Brinotec.Modules.Scheduling.Domain.Events;
    using Brinotec.Modules.Scheduling.Messages;

    using Infrastructure.Core;
    using Infrastructure.Events;
    using Infrastructure.Repository;

    public class AssignClinicHandler : IMessageHandler<AssignClinic>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AssignClinicHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AssignClinic message)
        {
            var user = this.repository.GetById<Common.Models.Person>(message.UserId);

            var clinic = this.repository.GetById<Clinic>(Convert.ToInt64(message.ClinicId));

            clinic.Resource.AssignClinicToUser(user);

            // The event is raised before the save runs; its ResourceId is the resource's Id
            // converted to a string.
            DomainEvents.Raise(new ClinicConfigurationChanged { ClinicId = message.ClinicId, ResourceId = clinic.Resource.Id.ToString() });

            repository.SaveChanges(clinic);
            bus.Reply(new Common.Messages.MessageResponse(message.MessageId));
        }
    }
}
