/*
 * Answers a PatientIsCurrentlyAdmitted event, which carries no data, by passing
 * ADTErrorCodes.PatientIsCurrentlyAdmitted, turned into a string, to bus.Return through the
 * injected bus.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class PatientIsCurrentlyAdmittedEventHandler : IEventHandler<PatientIsCurrentlyAdmitted>
    {
        private readonly IBus bus;

        public PatientIsCurrentlyAdmittedEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(PatientIsCurrentlyAdmitted args)
        {
            bus.Return(ADTErrorCodes.PatientIsCurrentlyAdmitted.ToString());
        }
    }
}
