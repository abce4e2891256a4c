using System;
using System.Collections.Generic;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// What an available-slot search asks for: clinics (HOSPITAL_LOCATION ids), a date range, the
    /// weekdays and the part of the day.
    /// </summary>
    public class SearchSlotParams
    {
        public List<string> Clinics { get; set; }

        public List<DayOfWeek> DayOfWeeks { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public SearchTime SearchTime { get; set; }

        public int Size { get; set; }
    }
}
