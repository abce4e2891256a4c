/*
 * Payload-free event signalling that a user is already assigned to a resource.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class UserAlreadyAssignedToResource : IDomainEvent
    {
    }
}
