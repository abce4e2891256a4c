using System;
using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Signals
{
    /// <summary>
    /// Pushed on the AppointmentsHub when an appointment of a clinic changes; a migrated
    /// appointment also names the clinic it left.
    /// </summary>
    public class AppointmentSignal : Signal
    {
        public string ClinicId { get; set; }

        public string AppointmentId { get; set; }

        public DateTime AppointmentDateTime { get; set; }

        public bool WasAppointmentMigrated { get; set; }

        public string OldClinicId { get; set; }
    }
}
