/*
 * Answers a conflicting-appointments event by handing the string form of
 * SchedulingErrorCodes.PatientHasConflictingAppointments to the bus's Return call; none of the
 * event's own data is read.
 */
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class PatientHasConflictingAppointmentsEventHandler : IEventHandler<PatientHasConflictingAppointments>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;

        public PatientHasConflictingAppointmentsEventHandler(IDomainRepository repository, IBus bus)
        {
            _repository = repository;
            _bus = bus;
        }

        public void Handle(PatientHasConflictingAppointments args)
        {
            // Nothing is saved or thrown here; the only outcome is the value given to Return.
            _bus.Return(SchedulingErrorCodes.PatientHasConflictingAppointments.ToString());
        }
    }
}
