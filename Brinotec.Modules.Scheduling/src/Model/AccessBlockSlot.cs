using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.Model
{
    /// <summary>
    /// A span of a clinic's schedule that one access block opens for booking.
    /// </summary>
    public class AccessBlockSlot : Slot
    {
        public AccessBlockSlot()
        {
        }

        public AccessBlockSlot(DateTime start, DateTime end, IEnumerable<IResource> resources)
            : base(start, end, resources)
        {
        }

        /// <summary>
        /// How many appointments the block takes at the same time.
        /// </summary>
        public int NumberOfSlots { get; set; }

        /// <summary>
        /// Set when the block's access type keeps the time closed to ordinary booking.
        /// </summary>
        public bool PreventAccess { get; set; }

        public string AccessTypeName { get; set; }
    }
}
