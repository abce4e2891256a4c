/*
 * Identifies the clinic, and optionally one resource, whose cached configuration gets cleared.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class ClinicConfigurationChanged : IDomainEvent
    {
        public string ClinicId { get; set; }
        public string ResourceId { get; set; }
    }
}
