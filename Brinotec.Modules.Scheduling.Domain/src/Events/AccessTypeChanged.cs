/*
 * Carries the changed access type's id, which its handler evicts from cache.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class AccessTypeChanged : IDomainEvent
    {       
        public long AccessTypeId { get; set; }
    }
}
