/*
 * Shared by the appointment signal handlers. Each method builds an AppointmentSignal from a clinic
 * id, an appointment id and an appointment time, and sends it to the "AppointmentsHub" hub through
 * ISignalNotifier. Subclasses call one of the two protected methods from Handle; the notifier is
 * the only state they share.
 */
using System;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Signals;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Signal;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class SignalAppointmentChangedBase
    {
        private readonly ISignalNotifier notifier;

        public SignalAppointmentChangedBase(ISignalNotifier notifier)
        {
            this.notifier = notifier;
        }

        /// <summary>
        /// Builds the same signal as the plain change, plus WasAppointmentMigrated set to true and
        /// OldClinicId taken from the caller's oldClinicId.
        /// </summary>
        protected void SignalClientPatientAppointmentMigrated(string clinicId, string appointmentId,
            DateTime appointmentDateTime, string oldClinicId)
        {
            var appointmentSignal = new AppointmentSignal
                                                    {
                                                        ClinicId = clinicId,
                                                        AppointmentId = appointmentId,
                                                        AppointmentDateTime = appointmentDateTime,
                                                        WasAppointmentMigrated = true,
                                                        OldClinicId = oldClinicId
                                                    };

            // Both methods use the same hub name, so one hub receives both migrations and plain
            // changes.
            notifier.Notfiy(signalRHubName: "AppointmentsHub", signalObject: appointmentSignal);
        }

        /// <summary>
        /// WasAppointmentMigrated and OldClinicId are not set here.
        /// </summary>
        protected void SignalClientPatientAppointmentChanged(string clinicId, string appointmentId, DateTime appointmentDateTime)
        {
            var appointmentSignal = new AppointmentSignal
                                        {
                                            ClinicId = clinicId,
                                            AppointmentId = appointmentId,
                                            AppointmentDateTime = appointmentDateTime
                                        };

            notifier.Notfiy(signalRHubName: "AppointmentsHub", signalObject: appointmentSignal);
        }
    }
}
