/*
 * Empty event; its handler replies with the patient-is-deceased error code.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientIsDeceased : IDomainEvent
    {
    }
}
