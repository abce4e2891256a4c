/*
 * Picks which access blocks apply to a span of days by treating each block's start date as a
 * weekday in a weekly pattern. It also provides week and date-range helpers and a yearly holiday
 * list. GetApplicableBlocks sorts blocks newest first with OrderAccessBlocks and builds day lists
 * with GetDateRange. A day without its own blocks then borrows the same weekday's blocks from the
 * latest week that has any.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FluentDateTime;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Service
{
    public static class AccessBlockUtility
    {
        /// <summary>
        /// The sort is deferred, so each filter in GetApplicableBlocks sorts the source again.
        /// </summary>
        public static IEnumerable<AccessBlock> OrderAccessBlocks(IEnumerable<AccessBlock> availabilities)
        {
            return availabilities.OrderByDescending(x => x.StartTime);
        }

        /// <summary>
        /// Keeps one block per Sunday-to-Saturday week and prefers a Monday block. Blocks are
        /// walked in input order, not sorted. A block outside the last kept block's week becomes a
        /// new kept entry, and inside that week only a Monday block replaces it. For example,
        /// Wednesday, Monday, Tuesday of one week keeps Wednesday, swaps it for Monday, then drops
        /// Tuesday.
        /// </summary>
        public static IEnumerable<AccessBlock> FilterAvailabilitySets(IEnumerable<AccessBlock> accessBlocks)
        {
            var filteredSet = new List<AccessBlock>();
            // Blocks with an identical StartTime collapse to the first one seen.
            var availabilities = accessBlocks.GroupBy(x => x.StartTime).Select(x => x.First()).ToList();

            AccessBlock currAccessBlock = null;
            foreach (var accessBlock in availabilities)
            {
                // First availability
                if (currAccessBlock == null)
                {
                    filteredSet.Add(accessBlock);
                    currAccessBlock = accessBlock;
                    continue;
                }

                // Week bounds come from the last kept block; for a Wednesday they are the Sunday
                // three days before and the Saturday three days after.
                if (accessBlock.StartTime.Date < currAccessBlock.StartTime.StartOfWeek(DayOfWeek.Sunday).Date ||
                    accessBlock.StartTime.Date > currAccessBlock.StartTime.EndOfWeek(DayOfWeek.Saturday).Date)
                {
                    filteredSet.Add(accessBlock);
                    currAccessBlock = accessBlock;
                    continue;
                }


                // when on Monday, save master availability
                if (accessBlock.DayOfWeek == DayOfWeek.Monday)
                {
                    filteredSet.Remove(currAccessBlock);
                    filteredSet.Add(accessBlock);
                    currAccessBlock = accessBlock;
                }
            }

            return filteredSet;
        }

        /// <summary>
        /// For each day from currentDate through endDate, newest first, yields that day's own
        /// blocks, or else the same weekday's blocks from the reference week. Returns null when
        /// endDate is before currentDate's date. Returns an empty list when no block starts in the
        /// window or before currentDate.
        /// </summary>
        public static IEnumerable<AccessBlock> GetApplicableBlocks(IEnumerable<AccessBlock> availabilities, DateTime currentDate, DateTime? endDate)
        {
            // The default window is seven days, so each weekday appears once.
            if (endDate == null) endDate = currentDate.Date.AddDays(6);

            // Get number of days and determine if we have the data for those days
            var dates = GetDateRange(currentDate.Date, endDate.Value);
            if (dates == null) return null;

            dates = dates.OrderByDescending(x => x.Date).ToList();

            var availabilityAvailabilities = OrderAccessBlocks(availabilities);
            var appts = availabilityAvailabilities.Where(x => dates.Contains(x.StartTime.Date)).ToList();

            // Did not find the availability for specified date - try one back instead
            if (appts.Count == 0) appts = availabilityAvailabilities.Where(x => x.StartTime.Date < currentDate.Date).ToList();

            var results = new List<AccessBlock>();
            if (appts.Count > 0)
            {
                // The first entry is the latest block date because of the newest-first sort, and
                // it plus the six days before it form the reference week. Example: a window of
                // days 20 to 26 with blocks only on days 13 and 15 falls back to day 15. The
                // reference week is then days 9 to 15, so day 22 borrows day 15's blocks and day
                // 20 borrows day 13's.
                var mostCurrent = new
                {
                    startDate = appts.FirstOrDefault().StartTime.Date,
                    endDate = appts.FirstOrDefault().StartTime.Date.AddDays(-1 * 6)
                };

                var dateRange = GetDateRange(mostCurrent.endDate.Date, mostCurrent.startDate.Date);

                foreach (var appDate in dates)
                {
                    // filter date range to get the systematic date
                    var currentAvailabilityDate = dateRange.Where(x => x.DayOfWeek == appDate.DayOfWeek).FirstOrDefault();

                    // Filter the availbilities per date
                    appts = availabilityAvailabilities.Where(x => x.StartTime.Date == appDate.Date).ToList();

                    if (appts.Count > 0)
                    {
                        // get the date range of the said date
                        var apptDate = appts.First().StartTime.Date;
                        var apptRange = new
                        {
                            startDate = apptDate.Date,
                            endDate = apptDate.Date.AddDays(-1 * 6)
                        };

                        var apptDateRange = GetDateRange(apptRange.endDate.Date, apptRange.startDate.Date);

                        var removeSet = new List<AccessBlock>();
                        foreach (var result in results)
                        {
                            // A result is queued for removal when it starts before the date
                            // sharing its weekday in the seven days ending at this day. Results
                            // from later window days are never removed here.
                            removeSet.AddRange(apptDateRange.Select(t => new { a = t, aDate = result.StartTime.Date })
                                            .Select(t => new { t, checkDate = t.a.Date })
                                            .Where(t => t.t.aDate.DayOfWeek == t.checkDate.DayOfWeek)
                                            .Where(t => t.t.aDate < t.checkDate)
                                            .Select(t => result));
                        }

                        foreach (var r in removeSet) { results.Remove(r); }
                        results.AddRange(appts);
                        continue;
                    }

                    // filter the set the retrieved availability set
                    appts = availabilityAvailabilities.Where(x => x.StartTime.Date == currentAvailabilityDate.Date).ToList();

                    // The reference date for this weekday may have no blocks, in which case the
                    // day adds nothing.
                    if (appts.Count > 0) results.AddRange(appts);
                }
            }

            return results;
        }


        /// <summary>
        /// DayOfWeek runs from Sunday 0 to Saturday 6, so a negative gap wraps by 7. For example, a
        /// Sunday with a Monday start gives -1, then 6 days back; the time of day is dropped.
        /// </summary>
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            int diff = dt.DayOfWeek - startOfWeek;
            if (diff < 0) { diff += 7; }
            return dt.AddDays(-1 * diff).Date;
        }

        /// <summary>
        /// Steps forward 0 to 6 days; a Wednesday with Saturday gives 3.
        /// </summary>
        public static DateTime EndOfWeek(this DateTime dt, DayOfWeek endOfWeek)
        {
            int diff = endOfWeek - dt.DayOfWeek;
            if (diff < 0) { diff += 7; }
            return dt.AddDays(diff).Date;
        }

        /// <summary>
        /// Inclusive at both ends and keeps startingDate's time of day; a start after the end gives
        /// null.
        /// </summary>
        public static List<DateTime> GetDateRange(this DateTime startingDate, DateTime endingDate)
        {
            if (startingDate > endingDate)
                return null;

            List<DateTime> allDates = new List<DateTime>();

            DateTime tempDate = startingDate;

            do
            {
                allDates.Add(tempDate);
                tempDate = tempDate.AddDays(1);
            } while (tempDate <= endingDate);

            return allDates;
        }

        /// <summary>
        /// Returns ten dates in fixed order. Fixed-date holidays are moved off weekends, so a
        /// Saturday New Year's Day yields December 31 of the year before.
        /// </summary>
        public static IEnumerable<DateTime> GetFederalHolidaySlots(int year)
        {
            var holidays = new List<DateTime>();

            // New years day
            var holiday = new DateTime(year, 1, 1);
            holidays.Add(SpecificDateHolidayHelper(holiday));

            // MLK Day
            holidays.Add(SpecificDayOfWeekHolidayHelper(year, 1, DayOfWeek.Monday, 3));

            // President's day
            holidays.Add(SpecificDayOfWeekHolidayHelper(year, 2, DayOfWeek.Monday, 3));

            // Memorial day
            holidays.Add(SpecificDayOfWeekHolidayHelper(year, 5, DayOfWeek.Monday));

            // Indepenence day
            var independenceDay = new DateTime(year, 7, 4);
            holidays.Add(SpecificDateHolidayHelper(independenceDay));

            // Labor day
            holidays.Add(SpecificDayOfWeekHolidayHelper(year, 9, DayOfWeek.Monday, 1));

            // Columbus' day
            holidays.Add(SpecificDayOfWeekHolidayHelper(year, 10, DayOfWeek.Monday, 2));

            // Veteran's day
            var veteransDay = new DateTime(year, 11, 11);
            holidays.Add(SpecificDateHolidayHelper(veteransDay));

            // Thanksgiving day
            holidays.Add(SpecificDayOfWeekHolidayHelper(year, 11, DayOfWeek.Thursday, 4));

            // Christmas day
            var christmas = new DateTime(year, 12, 25);
            holidays.Add(SpecificDateHolidayHelper(christmas));
            return holidays;
        }

        /// <summary>
        /// Saturday moves back to Friday and Sunday forward to Monday; both checks cannot fire,
        /// since the first yields a Friday.
        /// </summary>
        private static DateTime SpecificDateHolidayHelper(DateTime holiday)
        {
            if (holiday.DayOfWeek == DayOfWeek.Saturday)
            {
                holiday = holiday.AddDays(-1);
            }

            if (holiday.DayOfWeek == DayOfWeek.Sunday)
            {
                holiday = holiday.AddDays(1);
            }

            return holiday;
        }

        private static DateTime SpecificDayOfWeekHolidayHelper(int year, int month, DayOfWeek dayOfWeek, int? week = null)
        {
            var firstInMonth = new DateTime(year, month, 1);
            // December needs its own branch because month + 1 would be 13, which the DateTime
            // constructor rejects.
            var lastInMonth = ((firstInMonth.Month != 12)) ? new DateTime(year, month + 1, 1).AddDays(-1) : new DateTime(year + 1, 1, 1).AddDays(-1);

            var possibleDays = GetDateRange(firstInMonth, lastInMonth).Where(date => date.DayOfWeek == dayOfWeek).OrderBy(x => x.Date).ToList();

            // week picks the nth match in the month, for example 4 for the fourth Thursday. Null
            // takes the last match, and a week past the number of matches throws.
            return week != null ? possibleDays[week.Value - 1] : possibleDays.Last();
        }
    }
}
