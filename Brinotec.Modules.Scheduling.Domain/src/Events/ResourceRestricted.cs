/*
 * Identifies, by numeric id, a scheduling resource that has been restricted.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class ResourceRestricted : IDomainEvent
    {
        public long ResourceId { get; set; }
    }
}
