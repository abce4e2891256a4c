/*
 * Loads a clinic by its numeric id, removes each listed clinic provider in message order, then
 * raises ClinicConfigurationChanged, saves, and replies with the clinic id. The event carries only
 * the clinic id, with no resource id.
 */
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using System;
using Brinotec.Modules.Scheduling.Domain.Events;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class RemoveClinicProvidersHandler : IMessageHandler<RemoveClinicProviders>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;

        public RemoveClinicProvidersHandler(IDomainRepository repository, IBus bus)
        {
            _repository = repository;
            _bus = bus;
        }

        public void Handle(RemoveClinicProviders message)
        {
            Domain.Clinic clinic = _repository.GetById<Domain.Clinic>(Convert.ToInt64(message.ClinicId));

            // An empty provider list changes nothing but still raises the event, saves and
            // replies.
            foreach (RemoveClinicProvider provider in message.ClinicProviders)
            {
                clinic.RemoveClinicProvider(provider.ClinicProviderId);
            }

            DomainEvents.Raise(new ClinicConfigurationChanged() { ClinicId = message.ClinicId });
            _repository.SaveChanges(clinic);
            _bus.Reply(new MessageResponse(message.MessageId, clinic.Id.ToString()));
        }
    }

   
}
