/*
 * Answers a full-time-slot event by handing the string form of SchedulingErrorCodes.TimeSlotIsFull
 * to the bus's Return call; none of the event's own data is read.
 */
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class TimeSlotIsFullEventHandler : IEventHandler<TimeSlotIsFull>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;

        public TimeSlotIsFullEventHandler(IDomainRepository repository, IBus bus)
        {
            _repository = repository;
            _bus = bus;
        }

        public void Handle(TimeSlotIsFull args)
        {
            // Nothing is saved or thrown here; the only outcome is the value given to Return.
            _bus.Return(SchedulingErrorCodes.TimeSlotIsFull.ToString());
        }
    }
}
