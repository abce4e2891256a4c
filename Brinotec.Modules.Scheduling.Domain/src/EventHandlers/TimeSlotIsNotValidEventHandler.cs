/*
 * Answers an invalid-time-slot event by handing the string form of
 * SchedulingErrorCodes.TimeSlotIsNotValid to the bus's Return call; none of the event's own data
 * is read.
 */
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class TimeSlotIsNotValidEventHandler : IEventHandler<TimeSlotIsNotValid>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;

        public TimeSlotIsNotValidEventHandler(IDomainRepository repository, IBus bus)
        {
            _repository = repository;
            _bus = bus;
        }

        public void Handle(TimeSlotIsNotValid args)
        {
            // Nothing is saved or thrown here; the only outcome is the value given to Return.
            _bus.Return(SchedulingErrorCodes.TimeSlotIsNotValid.ToString());
        }
    }
}
