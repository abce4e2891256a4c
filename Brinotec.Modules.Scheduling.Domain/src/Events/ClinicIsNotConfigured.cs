/*
 * Names the unconfigured clinic; its handler replies with an error code only.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class ClinicIsNotConfigured : IDomainEvent
    {
        public long ClinicId { get; set; }
    }
}
