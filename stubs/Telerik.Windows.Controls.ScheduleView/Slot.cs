// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.ScheduleView.dll): appointments, slots and intervals.
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.ScheduleView
{
    /// <summary>
    /// Something placed on the schedule from Start to End for its resources.
    /// </summary>
    public interface IAppointment
    {
        DateTime Start { get; set; }

        DateTime End { get; set; }

        ResourceCollection Resources { get; }
    }

    /// <summary>
    /// A span of time of some resources.
    /// </summary>
    public class Slot
    {
        private readonly ResourceCollection resources = new ResourceCollection();

        public Slot()
        {
        }

        public Slot(DateTime start, DateTime end)
        {
            this.Start = start;
            this.End = end;
        }

        public Slot(DateTime start, DateTime end, IEnumerable<IResource> resources) : this(start, end)
        {
            this.resources.AddRange(resources);
        }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public ResourceCollection Resources
        {
            get { return this.resources; }
        }
    }

    /// <summary>
    /// A length of time in days and months.
    /// </summary>
    public class DateTimeInterval
    {
        public DateTimeInterval(int days, int months)
        {
            this.Days = days;
            this.Months = months;
        }

        public int Days { get; private set; }

        public int Months { get; private set; }
    }
}
