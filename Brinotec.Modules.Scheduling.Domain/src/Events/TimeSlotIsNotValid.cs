/*
 * Payload-free event signalling that a requested time slot is invalid.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class TimeSlotIsNotValid : IDomainEvent
    {
    }
}
