/*
 * Answers a PatientHasTemporaryChartNumber event by passing
 * ADTErrorCodes.PatientHasTemporaryChartNumber, turned into a string, to bus.Return. The event's
 * contents are not read, and the bus is the only dependency.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class PatientHasTemporaryChartNumberEventHandler : IEventHandler<PatientHasTemporaryChartNumber>
    {
        private readonly IBus bus;

        public PatientHasTemporaryChartNumberEventHandler(IBus bus)
        {
            this.bus = bus;
        }
        public void Handle(PatientHasTemporaryChartNumber args)
        {
            bus.Return(ADTErrorCodes.PatientHasTemporaryChartNumber.ToString());
        }
    }
}
