using System;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// One bookable time slot of a clinic with the places it has left.
    /// </summary>
    public class AvailableSlot
    {
        public string ClinicId { get; set; }

        public string ClinicName { get; set; }

        public AccessType AccessType { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public int TotalSlots { get; set; }

        public int SlotsRemaining { get; set; }
    }
}
