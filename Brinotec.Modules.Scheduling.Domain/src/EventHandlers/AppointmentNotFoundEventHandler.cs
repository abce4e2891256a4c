/*
 * Turns the payload-free AppointmentNotFound event into an error result on the bus, returning the
 * AppointmentNotFound error code as a string to the waiting caller.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class AppointmentNotFoundEventHandler : IEventHandler<AppointmentNotFound>
    {
         private readonly IBus _bus;

         public AppointmentNotFoundEventHandler(IBus bus)
        {
            _bus = bus;
        }

        public void Handle(AppointmentNotFound args)
        {
            _bus.Return(SchedulingErrorCodes.AppointmentNotFound.ToString());
        }
    }
}
