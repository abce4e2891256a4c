using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;

namespace Brinotec.Modules.PatientProfile.Domain.EventHandlers
{
    /// <summary>
    /// Each event handler turns its event into an error code string returned over the bus; the
    /// command is then answered with an error and its batch rolled back.
    /// </summary>
    public class DuplicateSSNFoundEventHandler : IEventHandler<DuplicateSSNFound>
    {
        private readonly IBus bus;

        public DuplicateSSNFoundEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(DuplicateSSNFound args)
        {
            bus.Return(PatientProfileErrorCodes.DuplicateSsnNotAllowed.ToString());
        }
    }

    public class DuplicateHRNFoundEventHandler : IEventHandler<DuplicateHRNFound>
    {
        private readonly IBus bus;

        public DuplicateHRNFoundEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(DuplicateHRNFound args)
        {
            bus.Return(PatientProfileErrorCodes.DuplicateHrnNotAllowed.ToString());
        }
    }

    public class EmployerAlreadyExistEventHandler : IEventHandler<EmployerAlreadyExist>
    {
        private readonly IBus bus;

        public EmployerAlreadyExistEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(EmployerAlreadyExist args)
        {
            bus.Return(PatientProfileErrorCodes.EmployerAlreadyExist.ToString());
        }
    }
}
