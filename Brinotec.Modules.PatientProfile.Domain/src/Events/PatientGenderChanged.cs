/*
 * Domain event naming, by a long id, the patient whose gender changed.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.PatientProfile.Domain.Events
{
    public class PatientGenderChanged : IDomainEvent
    {
        public long PatientId { get; set; }
    }
}
