/*
 * Domain event carrying the long id of a room bed found occupied.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Adt.Domain.Events
{
    public class RoomBedIsOccupied : IDomainEvent
    {
        public long RoomBedId { get; set; }
    }
}
