/*
 * Turns the payload-free PatientIsDeceased event into a bus return carrying the PatientIsDeceased
 * error code as a string, so the caller gets an error instead of a result.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class PatientIsDeceasedEventHandler : IEventHandler<PatientIsDeceased>
    {
         private readonly IBus _bus;

         public PatientIsDeceasedEventHandler(IBus bus)
        {
            _bus = bus;
        }

        public void Handle(PatientIsDeceased args)
        {
            _bus.Return(SchedulingErrorCodes.PatientIsDeceased.ToString());
        }
    }
}
