/*
 * Marks a holiday on one resource's schedule column; ResourceSlotUtility.GetAvailabilitySlots
 * builds one per holiday in the shown range and returns them apart from the access-block slots.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.Model
{
    /// <summary>
    /// A holiday's whole day on a clinic's schedule.
    /// </summary>
    public class HolidaySlot : Slot
    {
        public HolidaySlot()
        {
        }

        /// <summary>
        /// The caller passes the holiday's date and the next midnight, so a holiday on 3 March
        /// spans 3 March 00:00 up to 4 March 00:00.
        /// </summary>
        public HolidaySlot(DateTime start, DateTime end, IEnumerable<IResource> resources)
            : base(start, end, resources)
        {
        }

        /// <summary>
        /// Set from the holiday's own name.
        /// </summary>
        public string Name { get; set; }
    }
}
