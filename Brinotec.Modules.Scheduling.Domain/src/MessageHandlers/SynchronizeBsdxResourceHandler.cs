/*
 * Brings a clinic's stored parameters and users in line with what the scheduling service reports,
 * then saves the clinic and replies with its id. A missing parameter record is created first so
 * that SynchronizeParameters2 has one to fill, and parameters are synchronized before users.
 * Unlike SynchronizeRpmsClinicHandler, no resource is created here.
 */
using System;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Services;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class SynchronizeBsdxResourceHandler : IMessageHandler<SynchronizeBsdxResource>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly ISchedulingService service;

        public SynchronizeBsdxResourceHandler(IDomainRepository repository, IBus bus, ISchedulingService service)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service;
        }

        public void Handle(SynchronizeBsdxResource message)
        {
            Domain.Clinic entity = repository.GetById<Domain.Clinic>(Convert.ToInt64(message.HospitalLocationId));

            if (entity.ClinicParameter == null)
                entity.CreateParameter();

            entity.SynchronizeParameters2(service);
            
            entity.SynchronizeUsers2(service);

            repository.SaveChanges(entity);

            bus.Reply(new MessageResponse(message.MessageId, entity.Id.ToString()));
        }
    }
}
