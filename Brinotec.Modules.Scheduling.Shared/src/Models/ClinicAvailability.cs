using System.Collections.Generic;
using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// The availability of a clinic on one day, with its schedule times.
    /// </summary>
    public class ClinicAvailability : Model<string>
    {
        private IList<AvailabilityScheduleTime> scheduleTimes = new List<AvailabilityScheduleTime>();

        public string DayOfWeek { get; set; }

        public IList<AvailabilityScheduleTime> ScheduleTimes
        {
            get { return scheduleTimes; }
            set { scheduleTimes = value; }
        }
    }
}
