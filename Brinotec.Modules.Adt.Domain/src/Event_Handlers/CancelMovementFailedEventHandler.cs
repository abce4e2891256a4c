/*
 * Answers a CancelMovementFailed event by passing ADTErrorCodes.CancelMovementFailed, turned into
 * a string, to bus.Return; the event's contents are not read.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class CancelMovementFailedEventHandler : IEventHandler<CancelMovementFailed>
    {
        private readonly IBus bus;

        public CancelMovementFailedEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(CancelMovementFailed args)
        {
            bus.Return(ADTErrorCodes.CancelMovementFailed.ToString());
        }
    }
}
