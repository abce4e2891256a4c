/*
 * Answers a PatientIsDeceased event by passing ADTErrorCodes.PatientIsDeceased, turned into a
 * string, to bus.Return; the event's contents are not read.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class PatientIsDeceasedEventHandler : IEventHandler<PatientIsDeceased>
    {
        private readonly IBus bus;

        public PatientIsDeceasedEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(PatientIsDeceased args)
        {
            bus.Return(ADTErrorCodes.PatientIsDeceased.ToString());
        }
    }
}
