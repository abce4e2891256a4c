/*
 * Loads a clinic by its numeric HospitalLocationId and makes sure it has a resource, named after
 * the clinic, and a parameter record before synchronizing. Parameters are then synchronized
 * through SynchronizeParameters1 and users through SynchronizeRollnScrollUsers, in that order.
 * Finally the clinic is saved and the reply carries its id. It differs from
 * SynchronizeBsdxResourceHandler, which never creates a resource and uses the other pair of
 * synchronize methods.
 */
using System;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Services;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class SynchronizeRpmsClinicHandler : IMessageHandler<SynchronizeRpmsClinic>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly ISchedulingService service;

        public SynchronizeRpmsClinicHandler(IDomainRepository repository, IBus bus, ISchedulingService service)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service;
        }

        public void Handle(SynchronizeRpmsClinic message)
        {
            Domain.Clinic entity = repository.GetById<Domain.Clinic>(Convert.ToInt64(message.HospitalLocationId));
            
            if (entity.Resource == null)
                entity.CreateResource(entity.Name);

            if (entity.ClinicParameter == null)
                entity.CreateParameter();

            entity.SynchronizeParameters1(service);

            entity.SynchronizeRollnScrollUsers(service);

            repository.SaveChanges(entity);

            bus.Reply(new MessageResponse(message.MessageId, entity.Id.ToString()));
        }
    }
}
