/*
 * Answers a PatientMovementNotFound event, which carries no data, by passing
 * ADTErrorCodes.PatientMovementNotFound, turned into a string, to bus.Return.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class PatientMovementNotFoundEventHandler : IEventHandler<PatientMovementNotFound>
    {
        private readonly IBus bus;

        public PatientMovementNotFoundEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(PatientMovementNotFound args)
        {
            bus.Return(ADTErrorCodes.PatientMovementNotFound.ToString());
        }
    }
}
