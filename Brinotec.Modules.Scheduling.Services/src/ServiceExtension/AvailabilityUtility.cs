/*
 * Finds how many slots the schedule offers at a given moment from a set of access blocks. When the
 * date itself has no blocks, it borrows the blocks of an earlier day with the same weekday. It
 * returns -1 when no block applies.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Service;

namespace Brinotec.Modules.Scheduling.Services.ServiceExtension
{
    public static class AvailabilityUtility
    {
        public static int GetNumberOfSlotsAvailable(
            IEnumerable<AccessBlock> availabilities,
            DateTime date, 
            long timeScale)
        {
            if (availabilities.Count() == 0)
            {
                return -1;
            }
            
            var availlist = AccessBlockUtility.OrderAccessBlocks(availabilities);
            var availNow = availlist.Where(x => x.StartTime.Date == date.Date).ToList();
            if (availNow.Count == 0)
            {
                // Keeps only the earlier blocks on the day of the first one in the ordered list;
                // if there are none, availNow stays empty and -1 results.
                var prevSchedule = availlist.Where(x => x.StartTime.DayOfWeek == date.DayOfWeek && x.StartTime.Date < date.Date).ToList();
                var prevBlock = prevSchedule.FirstOrDefault();
                availNow = prevSchedule.Where(x => x.StartTime.Date == prevBlock.StartTime.Date).ToList();
            }
            if (availNow.Count > 0)
            {
                foreach (var avail in availNow)
                {
                    // Both ends are inclusive, so an 08:00–12:00 block covers a request at 12:00;
                    // the first covering block in order wins.
                    if ((avail.StartTime.TimeOfDay <= date.TimeOfDay) &&
                        (avail.EndTime.TimeOfDay >= date.TimeOfDay))
                    {
                        return avail.Slots;
                    }
                }
            }
            return -1;
        }
    }
}
