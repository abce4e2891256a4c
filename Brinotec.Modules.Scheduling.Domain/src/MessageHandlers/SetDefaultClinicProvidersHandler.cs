/*
 * Handles SetDefaultClinicProvider by loading the clinic and setting the default provider for the
 * given clinic provider. It then raises ClinicConfigurationChanged with only the clinic id, saves
 * the clinic and replies Success with its id.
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

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class SetDefaultClinicProvidersHandler : IMessageHandler<SetDefaultClinicProvider>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;

        public SetDefaultClinicProvidersHandler(IDomainRepository repository, IBus bus)
        {
            _repository = repository;
            _bus = bus;
        }

        public void Handle(SetDefaultClinicProvider message)
        {
            // Convert.ToInt64 turns a null ClinicId into 0 and throws on non-numeric text.
            var entity = _repository.GetById<Clinic>(Convert.ToInt64(message.ClinicId));     
            entity.SetDefaultProvider(message.ClinicProviderId, message.ProviderId);
            // The event is raised before SaveChanges, the same order as in
            // RemoveAccessBlocksHandler, but here ResourceId is left unset.
            DomainEvents.Raise<ClinicConfigurationChanged>(new ClinicConfigurationChanged()
            {
                ClinicId = message.ClinicId
            });
            _repository.SaveChanges(entity);
            _bus.Reply(new MessageResponse(message.MessageId, entity.Id.ToString(), ResponseType.Success));
        }
    }
   

}
