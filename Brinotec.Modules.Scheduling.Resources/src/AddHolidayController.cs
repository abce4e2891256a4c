/*
 * Serves a computed list of US federal holidays for one year instead of reading stored rows.
 * Search takes the year from the search argument or from the first quoted date in an OData $filter
 * string, and falls back to the current calendar year. BuildFederalHolidays then creates ten
 * Active holidays in calendar order. It places fixed-date holidays with SpecificDateHolidayHelper,
 * which moves weekend dates to the nearest weekday. It places floating holidays with
 * SpecificDayOfWeekHolidayHelper, which picks the nth or the last given weekday of a month.
 */
using System.Collections.Generic;

using System.Linq;
using System.Web.Http;
using System;

using System.Net.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Infrastructure.Service;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Modules.Scheduling.Service;
using System.Web.Http.OData;
using System.Web.Http.OData.Query;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class AddHolidayController : ApiController
    {
        private readonly IQueryRepository repository;

        private readonly RequestContext context;

        private readonly ISchedulingHolidayService schedulingHolidayService;

        private readonly IUnitOfWork unitOfWork;

        public AddHolidayController(IQueryRepository repository, ISchedulingHolidayService schedulingHolidayService, IUnitOfWork unitOfWork, RequestContext context)
        {
            this.repository = repository;
            this.context = context;
            this.schedulingHolidayService = schedulingHolidayService;
            this.unitOfWork = unitOfWork;
        }

        [HttpGet]
        [ApiDoc("Search for holidays by year from the BMW.Holiday table")]
        [ApiParameterDoc("search" , "year four character string")]
        public IQueryable<Holiday>Search(ODataQueryOptions options, string search)
        {
            // A year found in the filter takes precedence over the search argument; without a
            // usable filter the argument is kept as given.
            if (options.Filter != null && !string.IsNullOrEmpty(options.Filter.RawValue))
            {
                // The text from just after the first quote through the last quote is split on
                // hyphens. For a filter such as DateTime eq '2015-03-01' the pieces are 2015, 03
                // and 01' (the closing quote stays on the last piece), and 2015 becomes the year.
                // With no quote both indexes are -1, so the substring is empty and search keeps
                // its value.
                var dateList = options.Filter.RawValue.Substring(options.Filter.RawValue.IndexOf("'") + 1,
                    options.Filter.RawValue.LastIndexOf("'") - options.Filter.RawValue.IndexOf("'")).Split('-');
                // Only a first piece of exactly four characters counts as a year; any other filter
                // leaves search alone.
                if (!string.IsNullOrEmpty(dateList[0]) && dateList[0].Length == 4)
                {
                    search = dateList[0].Trim();
                }
            }

            // The returned list covers the searched year, or the current calendar year when none is given.
            int year;
            return BuildFederalHolidays(int.TryParse(search, out year) ? year : DateTime.Today.Year).AsQueryable();
        }

        /// <summary>
        /// Builds the holidays in calendar order; each entry holds the observed date, which is not
        /// always the nominal one.
        /// </summary>
        private List<Holiday> BuildFederalHolidays(int year)
        {
            var federalHolidays = new List<Holiday>();

            // New Year's Day
            var newYears = new DateTime(year, 1, 1);
            // A New Year's Day that falls on a Saturday is moved to 31 December of the previous
            // year, so the list can contain a date outside the requested year.
            federalHolidays.Add(new Holiday {DateTime = SpecificDateHolidayHelper(newYears), Name = "New Year's Day",  Status = "Active"});

            // Martin Luther King Day
            federalHolidays.Add(new Holiday { DateTime = SpecificDayOfWeekHolidayHelper(year, 1, DayOfWeek.Monday, 3), Name = "Martin Luther King Day", Status = "Active" });

            // President's Day
            federalHolidays.Add(new Holiday { DateTime = SpecificDayOfWeekHolidayHelper(year, 2, DayOfWeek.Monday, 3), Name = "President's Day", Status = "Active" });
            
            // Memorial Day
            federalHolidays.Add(new Holiday { DateTime = SpecificDayOfWeekHolidayHelper(year, 5, DayOfWeek.Monday), Name = "Memorial Day", Status = "Active" });

            // Independence Day
            var independenceDay = new DateTime(year, 7, 4);
            federalHolidays.Add(new Holiday { DateTime = SpecificDateHolidayHelper(independenceDay), Name = "Independence Day", Status = "Active" });

            // Labor Day
            federalHolidays.Add(new Holiday { DateTime = SpecificDayOfWeekHolidayHelper(year, 9, DayOfWeek.Monday, 1), Name = "Labor Day", Status = "Active" });

            // Columbus Day
            federalHolidays.Add(new Holiday { DateTime = SpecificDayOfWeekHolidayHelper(year, 10, DayOfWeek.Monday, 2), Name = "Columbus Day", Status = "Active" });

            // Veteran's Day
            var veteransDay = new DateTime(year, 11, 11);
            federalHolidays.Add(new Holiday { DateTime = SpecificDateHolidayHelper(veteransDay), Name = "Veteran's Day", Status = "Active" });

            // Thanksgiving Day
            federalHolidays.Add(new Holiday { DateTime = SpecificDayOfWeekHolidayHelper(year, 11, DayOfWeek.Thursday, 4), Name = "Thanksgiving Day", Status = "Active" });

            // Christmas Day
            var christmas = new DateTime(year, 12, 25);
            federalHolidays.Add(new Holiday { DateTime = SpecificDateHolidayHelper(christmas), Name = "Christmas Day", Status = "Active" });

            return federalHolidays;
        }

        /// <summary>
        /// Moves a Saturday date back to Friday and a Sunday date forward to Monday, and returns
        /// weekday dates unchanged. The Saturday check runs first, and its Friday result cannot
        /// then match the Sunday check, so a date moves at most one day.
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

        /// <summary>
        /// Finds the week-th occurrence of dayOfWeek in the month, counting from 1, or the last
        /// occurrence when week is null, as Memorial Day uses. Every month has four or five of each
        /// weekday, so week values 1 to 4 always resolve.
        /// </summary>
        private static DateTime SpecificDayOfWeekHolidayHelper(int year, int month, DayOfWeek dayOfWeek, int? week = null)
        {
            var firstDayOfMonth = new DateTime(year, month, 1);
            // December needs its own branch because month + 1 would be 13, which DateTime rejects.
            // Both branches take the day before the first of the following month, for example the
            // 28th or 29th for February.
            var lastDayOfMonth = firstDayOfMonth.Month == 12 ? new DateTime(year + 1, 1, 1).AddDays(-1) : new DateTime(year, month + 1, 1).AddDays(-1);
            var dayOfWeekList =
                AccessBlockUtility.GetDateRange(firstDayOfMonth, lastDayOfMonth).Where(date => date.DayOfWeek == dayOfWeek)
                    .OrderBy(x => x.Date)
                    .ToList();

            // Thanksgiving, for example, passes week 4, which becomes index 3, the fourth Thursday
            // of November.
            return week == null? dayOfWeekList.Last() : dayOfWeekList[week.Value - 1];
        }

    }
    
}
