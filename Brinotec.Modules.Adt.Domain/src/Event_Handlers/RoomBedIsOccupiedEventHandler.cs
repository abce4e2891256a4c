/*
 * Answers a RoomBedIsOccupied event by passing ADTErrorCodes.RoomBedIsOccupied, turned into a
 * string, to bus.Return; the event's RoomBedId is not read.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class RoomBedIsOccupiedEventHandler : IEventHandler<RoomBedIsOccupied>
    {
        private readonly IBus bus;

        public RoomBedIsOccupiedEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(RoomBedIsOccupied args)
        {
            bus.Return(ADTErrorCodes.RoomBedIsOccupied.ToString());
        }
    }
}
