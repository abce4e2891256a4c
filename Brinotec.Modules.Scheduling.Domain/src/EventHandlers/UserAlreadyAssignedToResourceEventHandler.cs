/*
 * Answers an already-assigned event by handing the string form of
 * SchedulingErrorCodes.UserAlreadyAssignedToResource to the bus's Return call, without reading any
 * of the event's data.
 */
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class UserAlreadyAssignedToResourceEventHandler : IEventHandler<UserAlreadyAssignedToResource>
    {
        private readonly IBus bus;

        public UserAlreadyAssignedToResourceEventHandler(IBus bus)
        {
            this.bus = bus;
        }

        public void Handle(UserAlreadyAssignedToResource args)
        {
            bus.Return(SchedulingErrorCodes.UserAlreadyAssignedToResource.ToString());
        }
    }
}
