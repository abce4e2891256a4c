/*
 * Domain event with no data; its handler takes no action.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Adt.Domain.Events
{
    public class PatientMovementUpdated : IDomainEvent
    {
    }
}
