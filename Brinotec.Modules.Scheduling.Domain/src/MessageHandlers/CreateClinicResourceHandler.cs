/*
 * Handles CreateClinicResource by loading the clinic and creating its resource and parameter only
 * when they are missing. When the clinic configuration has a non-null DisplayIncrementsPerHour,
 * the scheduling service turns it into the resource's time scale. Users are then synchronized
 * through the same service. The clinic is saved once at the end and the reply carries its id.
 */
using System;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Events;
using Brinotec.Common.Constants;
using NHibernate;
using System.Data.Common;
using Brinotec.Infrastructure;
using NHibernate.Cache.Extensions.Exceptions;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Common;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Common.Models;
using Brinotec.Common.Services;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class CreateClinicResourceHandler : IMessageHandler<CreateClinicResource>
    {

     

        private readonly IDomainRepository _repository;
        private readonly IBus _bus;
        private readonly ISchedulingService _service;
       
        public CreateClinicResourceHandler(IDomainRepository repository, IBus bus, ISchedulingService service)
        {
            _repository = repository;
            _bus = bus;
            _service = service;
        }

        public void Handle(CreateClinicResource message)
        {




            // Convert.ToInt64 throws on non-numeric ClinicId text, and a null string converts to
            // 0.
            var entity = _repository.GetById<Clinic>(Convert.ToInt64(message.ClinicId));
            // The resource is created before the time scale is written to entity.Resource, so a
            // clinic without a resource gets one first.
            if (entity.Resource == null)
            {
                entity.CreateResource(entity.Name);
            }
            if (entity.ClinicParameter == null)
            {
                entity.CreateParameter();
            }

            if (entity.ClinicConfiguration.DisplayIncrementsPerHour != null)
            {
                entity.Resource.TimeScale = _service.GetTimeScaleFromDisplayIncrements(entity.ClinicConfiguration.DisplayIncrementsPerHour);
            }

            // Runs after any resource and parameter creation and before the save, so its changes
            // go out with them in the same SaveChanges.
            entity.SynchronizeRollnScrollUsers(_service);
            _repository.SaveChanges(entity);
            _bus.Reply(new MessageResponse(message.MessageId, entity.Id.ToString(), ResponseType.Success));
        }
    }
}
