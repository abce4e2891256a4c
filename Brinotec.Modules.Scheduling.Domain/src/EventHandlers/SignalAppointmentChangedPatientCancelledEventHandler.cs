/*
 * Forwards each PatientAppointmentCancelled event to the AppointmentsHub as a plain
 * appointment-change signal. The base class builds the signal from the event's clinic id,
 * appointment id and appointment time.
 */
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Signal;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class SignalAppointmentChangedPatientCancelledEventHandler : SignalAppointmentChangedBase, IEventHandler<PatientAppointmentCancelled>
    {
        public SignalAppointmentChangedPatientCancelledEventHandler(ISignalNotifier notifier) : base(notifier)
        {
        }

        public void Handle(PatientAppointmentCancelled args)
        {
            SignalClientPatientAppointmentChanged(args.ClinicId, args.AppointmentId, args.AppointmentDateTime);
        }
    }
}
