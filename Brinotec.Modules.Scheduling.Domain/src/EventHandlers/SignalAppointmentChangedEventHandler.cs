/*
 * Turns each SignalAppointmentChanged event into an AppointmentSignal holding its clinic,
 * appointment id and time, and passes that to the injected notifier under the "AppointmentsHub"
 * name.
 */
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Signal;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Signals;


namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class SignalAppointmentChangedEventHandler : IEventHandler<SignalAppointmentChanged>
    {
        private readonly ISignalNotifier notifier;

        public SignalAppointmentChangedEventHandler(ISignalNotifier notifier)
        {
            this.notifier = notifier;
        }

        public void Handle(SignalAppointmentChanged args)
        {
            // Only these three values go into the signal; anything else on the event is left out.
            var signal = new AppointmentSignal
                {
                    ClinicId = args.ClinicId,
                    AppointmentId = args.AppointmentId,
                    AppointmentDateTime = args.AppointmentDateTime
                };

            // Nothing here catches exceptions, so any exception from the notifier propagates to
            // the caller of Handle.
            this.notifier.Notfiy("AppointmentsHub", signal);
        }
    }
}
