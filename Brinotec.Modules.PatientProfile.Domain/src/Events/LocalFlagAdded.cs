/*
 * Domain event naming, by its long id, the local flag that was added.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.PatientProfile.Domain.Events
{
    public class LocalFlagAdded : IDomainEvent
    {
        public long LocalFlagId { get; set; }
    }
}
