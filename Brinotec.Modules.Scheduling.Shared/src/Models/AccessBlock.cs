using System;
using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A block of bookable time of a scheduling resource: Slots appointments of one access type
    /// between StartTime and EndTime. Resource holds the resource's id.
    /// </summary>
    public class AccessBlock : Model<string>
    {
        public string Resource { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int Slots { get; set; }

        public AccessType AccessType { get; set; }

        public DayOfWeek DayOfWeek
        {
            get { return StartTime.DayOfWeek; }
        }
    }
}
