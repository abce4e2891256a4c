/*
 * Turns three domain events into error replies. Each handler calls the bus's Return with the
 * string form of the matching PatientInsuranceErrorCodes member. The events carry no data, so the
 * reply depends only on which event type was raised. Each handler holds just the bus passed to its
 * constructor.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Domain.Events;

namespace Brinotec.Modules.PatientInsurance.Domain.EventHandlers
{
    public class InsurerAlreadyExistEventHandler : IEventHandler<InsurerAlreadyExist>
    {
        private readonly IBus bus;

        public InsurerAlreadyExistEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(InsurerAlreadyExist args)
        {
            // The args object is never read; the event type alone picks the code sent back.
            bus.Return(PatientInsuranceErrorCodes.InsurerAlreadyExist.ToString());
        }
    }

    public class PatientHasActiveMedicareEventHandler : IEventHandler<PatientHasActiveMedicare>
    {
        private readonly IBus bus;

        public PatientHasActiveMedicareEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(PatientHasActiveMedicare args)
        {
            bus.Return(PatientInsuranceErrorCodes.PatientHasActiveMedicare.ToString());
        }
    }

    public class PatientHasActiveRailroadEventHandler : IEventHandler<PatientHasActiveRailroad>
    {
        private readonly IBus bus;

        public PatientHasActiveRailroadEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(PatientHasActiveRailroad args)
        {
            bus.Return(PatientInsuranceErrorCodes.PatientHasActiveRailroad.ToString());
        }
    }
}
