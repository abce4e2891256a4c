using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.ExtensionMethods
{
    /// <summary>
    /// Turns a resource's access blocks into the slots its schedule column shows.
    /// </summary>
    public static class ResourceSlotUtility
    {
        /// <summary>
        /// One access-block slot per block that applies to each day from start to end (blocks
        /// dated that day, else the same weekday of the latest earlier week), and one holiday
        /// slot per holiday in the range.
        /// </summary>
        public static IEnumerable<Slot> GetAvailabilitySlots(List<AccessBlock> blocks, DateTime start, DateTime end, IResource resource,
                                                             IEnumerable<Holiday> holidays, out List<HolidaySlot> holidaySlots)
        {
            var resources = new[] { resource };
            var slots = new List<Slot>();

            var applicable = Brinotec.Modules.Scheduling.Service.AccessBlockUtility.GetApplicableBlocks(blocks, start.Date, end.Date)
                             ?? Enumerable.Empty<AccessBlock>();

            for (var day = start.Date; day <= end.Date; day = day.AddDays(1))
            {
                foreach (var block in applicable.Where(x => x.StartTime.DayOfWeek == day.DayOfWeek))
                {
                    slots.Add(new AccessBlockSlot(day + block.StartTime.TimeOfDay, day + block.EndTime.TimeOfDay, resources)
                        {
                            NumberOfSlots = block.Slots,
                            PreventAccess = block.AccessType != null && block.AccessType.PreventAccess,
                            AccessTypeName = block.AccessType != null ? block.AccessType.Name : null
                        });
                }
            }

            holidaySlots = (holidays ?? Enumerable.Empty<Holiday>())
                .Where(x => x.DateTime.Date >= start.Date && x.DateTime.Date <= end.Date)
                .Select(x => new HolidaySlot(x.DateTime.Date, x.DateTime.Date.AddDays(1), resources) { Name = x.Name })
                .ToList();

            return slots;
        }
    }
}
