/*
 * Answers a RoomBedAlreadyCreated event, which carries no data, by passing
 * ADTErrorCodes.RoomBedAlreadyCreated, turned into a string, to bus.Return.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class RoomBedAlreadyCreatedEventHandler : IEventHandler<RoomBedAlreadyCreated>
    {
        private readonly IBus bus;

        public RoomBedAlreadyCreatedEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(RoomBedAlreadyCreated args)
        {
            bus.Return(ADTErrorCodes.RoomBedAlreadyCreated.ToString());
        }
    }
}
