/*
 * Answers a ClinicIsNotConfigured event by returning the ClinicIsNotConfigured error code as a
 * string over the bus; the event's ClinicId is not read, so every such event gets the same reply.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class ClinicIsNotConfiguredEventHandler : IEventHandler<ClinicIsNotConfigured>
    {
        private readonly IBus bus;

        public ClinicIsNotConfiguredEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(ClinicIsNotConfigured args)
        {
            bus.Return(SchedulingErrorCodes.ClinicIsNotConfigured.ToString());
        }
    }
}
