/*
 * Signals a scheduled appointment to the AppointmentsHub using the event's clinic id, appointment
 * id and time. A migrated appointment produces two signals: first the migration signal carrying
 * OldClinicId, then the ordinary change signal. Both signals use the event's ClinicId.
 */
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Signal;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class SignalAppointmentChangedPatientScheduledEventHandler : SignalAppointmentChangedBase, IEventHandler<PatientAppointmentScheduled>
    {
        public SignalAppointmentChangedPatientScheduledEventHandler(ISignalNotifier notifier) : base(notifier)
        {
        }

        public void Handle(PatientAppointmentScheduled args)
        {
            if (args.WasAppointmentMigrated)
            {
                SignalClientPatientAppointmentMigrated(args.ClinicId, args.AppointmentId,
                                                       args.AppointmentDateTime, args.OldClinicId);
            }
            SignalClientPatientAppointmentChanged(args.ClinicId, args.AppointmentId, args.AppointmentDateTime);
        }
    }
}
