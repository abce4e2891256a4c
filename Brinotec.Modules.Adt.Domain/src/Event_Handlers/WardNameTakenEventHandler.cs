/*
 * Answers a WardNameTaken event, which carries no data, by passing ADTErrorCodes.WardNameTaken,
 * turned into a string, to bus.Return.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class WardNameTakenEventHandler : IEventHandler<WardNameTaken>
    {
        private readonly IBus bus;

        public WardNameTakenEventHandler(IBus bus)
        {
            this.bus = bus;
        }
        public void Handle(WardNameTaken args)
        {
            bus.Return(ADTErrorCodes.WardNameTaken.ToString());
        }
    }
}
