/*
 * Forwards each PatientAppointmentEdited event to the AppointmentsHub as a plain change signal,
 * built from the event's clinic id, appointment id and appointment time.
 */
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Signal;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class SignalAppointmentEditedEventHandler : SignalAppointmentChangedBase, IEventHandler<PatientAppointmentEdited>
    {
        public SignalAppointmentEditedEventHandler(ISignalNotifier notifier) : base(notifier)
        {
        }

        public void Handle(PatientAppointmentEdited args)
        {
            SignalClientPatientAppointmentChanged(args.ClinicId, args.AppointmentId, args.AppointmentDateTime);
        }
    }
}
