/*
 * Domain event naming, by a string id, the patient whose record was updated.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.PatientProfile.Domain.Events
{
    public class PatientUpdatedEvent : IDomainEvent
    {
        public string PatientId { get; set; }
    }
}
