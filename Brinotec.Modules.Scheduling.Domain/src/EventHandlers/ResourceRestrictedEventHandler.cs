/*
 * Subscribes to ResourceRestricted events through IEventHandler. Its constructor receives the
 * domain repository and keeps it in a read-only field, and Handle reads nothing from the event.
 */
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class ResourceRestrictedEventHandler : IEventHandler<ResourceRestricted>
    {
        private readonly IDomainRepository repository;

        public ResourceRestrictedEventHandler(IDomainRepository repository)
        {
            this.repository = repository;
        }

        public void Handle(ResourceRestricted args)
        {
        }
    }
}
