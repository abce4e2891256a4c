using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Model
{
    /// <summary>
    /// What the schedule hands to the booking and rebooking windows.
    /// </summary>
    public class ScheduleAppointmentParameters
    {
        public ScheduleViewAppointment NewAppointment { get; set; }

        /// <summary>
        /// The appointment being moved; null for a new booking.
        /// </summary>
        public Appointment OldAppointment { get; set; }

        public string ClinicId { get; set; }

        /// <summary>
        /// "3" for a regular booking, "4" for a walk-in.
        /// </summary>
        public string PurposeOfVisitType { get; set; }

        public bool Overbook { get; set; }

        public CopiedAppointmentData CopiedAppointmentData { get; set; }

        /// <summary>
        /// The places of the access block at the start, or -1 when no block covers it.
        /// </summary>
        public int NumberOfSlots { get; set; }
    }
}
