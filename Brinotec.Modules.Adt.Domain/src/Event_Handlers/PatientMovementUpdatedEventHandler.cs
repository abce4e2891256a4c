/*
 * Subscribes to PatientMovementUpdated, but Handle takes no action, so the event has no effect
 * here.
 */
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class PatientMovementUpdatedEventHandler : IEventHandler<PatientMovementUpdated>
    {
        public void Handle(PatientMovementUpdated args)
        {
        }
    }
}
