/*
 * Payload-free signal of a missing appointment; its handler returns an error code.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class AppointmentNotFound : IDomainEvent
    {        
    }
}
