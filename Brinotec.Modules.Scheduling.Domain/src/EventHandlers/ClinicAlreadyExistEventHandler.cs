/*
 * Converts the ClinicAlreadyExist event into a bus return carrying the ClinicAlreadyExists error
 * code as a string, so the waiting caller receives an error instead of a result.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class ClinicAlreadyExistEventHandler : IEventHandler<ClinicAlreadyExist>
    {
        private readonly IBus bus;

        public ClinicAlreadyExistEventHandler(IBus bus)
        {
            this.bus = bus;
        }       

        public void Handle(ClinicAlreadyExist args)
        {
            bus.Return(SchedulingErrorCodes.ClinicAlreadyExists.ToString());
        }
    }
}
