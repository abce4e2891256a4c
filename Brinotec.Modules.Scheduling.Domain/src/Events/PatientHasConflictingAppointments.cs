/*
 * Payload-free event signalling that a patient has conflicting appointments.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientHasConflictingAppointments : IDomainEvent
    {
    }
}
