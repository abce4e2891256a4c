/*
 * Domain event naming the registered patient; unlike PatientGenderChanged, its patient id is a
 * string.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.PatientProfile.Domain.Events
{
    public class PatientRegisteredEvent : IDomainEvent
    {
        public string PatientId { get; set; }
    }
}
