/*
 * Payload-free event signalling that a requested time slot is full.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class TimeSlotIsFull : IDomainEvent
    {
    }
}
