/*
 * Domain event with no data; its handler answers with an ADT error code.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Adt.Domain.Events
{
    public class RoomBedAlreadyCreated : IDomainEvent
    {
    }
}
