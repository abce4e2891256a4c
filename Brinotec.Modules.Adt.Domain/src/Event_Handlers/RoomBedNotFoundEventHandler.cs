/*
 * Answers a RoomBedNotFound event, which carries no data, by passing
 * ADTErrorCodes.RoomBedNotFound, turned into a string, to bus.Return.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class RoomBedNotFoundEventHandler : IEventHandler<RoomBedNotFound>
    {
        private readonly IBus bus;

        public RoomBedNotFoundEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(RoomBedNotFound args)
        {
            bus.Return(ADTErrorCodes.RoomBedNotFound.ToString());
        }
    }
}
