/*
 * Answers an AdmissionDateTimeIsBeforePreviousDischarge event by passing
 * ADTErrorCodes.AdmissionDateTimeIsBeforePreviousDischarge, turned into a string, to bus.Return.
 * The event carries no data, and the bus is the handler's only dependency.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class AdmissionDateTimeIsBeforePreviousDischargeEventHandler : IEventHandler<AdmissionDateTimeIsBeforePreviousDischarge>
    {
        private readonly IBus bus;

        public AdmissionDateTimeIsBeforePreviousDischargeEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(AdmissionDateTimeIsBeforePreviousDischarge args)
        {
            bus.Return(ADTErrorCodes.AdmissionDateTimeIsBeforePreviousDischarge.ToString());
        }
    }
}
