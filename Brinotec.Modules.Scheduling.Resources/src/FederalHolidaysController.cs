/*
 * Reads stored holidays through the query repository in three ways: one by id, all within a
 * two-year window that starts at a given year, or a search by year with OData ordering and paging.
 * Search takes its year from the search argument or from the first quoted date in $filter, and the
 * value ~all returns every holiday. The $filter text is used only to pull out the year and is not
 * applied to the query itself.
 */
using System;
using System.Globalization;
using System.Linq;

using System.Web;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Models;
using System.Web.Http.OData;
using System.Web.Http.OData.Query;


namespace Brinotec.Modules.Scheduling.Resources
{
    public class FederalHolidaysController : ApiController
    {
        private readonly IQueryRepository repository;

        public FederalHolidaysController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Gets a federal holiday by id from the BMW.Holiday table.
        /// </summary>
        /// <param name="id">Holiday IEN</param>
        [ApiDoc("Gets a federal holiday by id from the BMW.Holiday table")]
        [ApiParameterDoc("id", "Holiday IEN")]
        public Holiday Get(string id)
        {
            // Passes the id string straight to GetById.
            return repository.GetById<Holiday>(id);
        }

        [HttpGet]
        [Route("FederalHolidays/GetHolidaysByYear/{year}")]
        public IQueryable<Holiday> GetHolidaysByYear(int year )
        {
            // The range spans two calendar years. For example, 2015 gives 01/01/2015 through
            // 12/31/2016. Both strings are month-first and parsed with the invariant culture, and
            // dateTo is midnight at the start of its day.
            var nextYear = year + 1;
            var dateFrom = Convert.ToDateTime("01/01/" + year, CultureInfo.InvariantCulture);
            var dateTo = Convert.ToDateTime("12/31/" + nextYear, CultureInfo.InvariantCulture);
            // Rows without a date are left out, and both ends of the range are inclusive.
            return repository.Query<Holiday>().Where(x => x.DateTime != null && (x.DateTime >= dateFrom && x.DateTime <= dateTo));
        }

        /// <summary>
        /// Search of holidays by year from the BMW.Holiday table
        /// </summary>
        /// <param name="search">year four character string</param>
        [HttpGet]
        [ApiDoc("Search for holidays by year from the BMW.Holiday table")]
        [ApiParameterDoc("search" , "year four character string")]
        public IQueryable<Holiday> Search(ODataQueryOptions options, string search)
        {
            if (options.Filter != null && !string.IsNullOrEmpty(options.Filter.RawValue))
            {
                // Takes the text between the first and last single quote and splits it on hyphens;
                // for '2016-07-04' the first piece, 2016, becomes the year. With no quote the
                // substring is empty and search keeps its value.
                var dateList = options.Filter.RawValue.Substring(options.Filter.RawValue.IndexOf("'") + 1,
                    options.Filter.RawValue.LastIndexOf("'") - options.Filter.RawValue.IndexOf("'")).Split('-');
                if (!string.IsNullOrEmpty(dateList[0]) && dateList[0].Length == 4)
                {
                    search = dateList[0].Trim();
                }
            }

            // ~all widens the range to every representable date. Any other value is read as a
            // year: 2016 gives 01/01/2016 through 12/31/2016 at midnight, so a holiday stored
            // later in the day on 31 December falls outside the range.
            var dateFrom = search == "~all" ? DateTime.MinValue : Convert.ToDateTime("01/01/" + search, CultureInfo.InvariantCulture);
            var dateTo = search == "~all" ? DateTime.MaxValue : Convert.ToDateTime("12/31/" + search, CultureInfo.InvariantCulture);

            // Empty or whitespace search text is rejected with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(search))
                throw new ArgumentNullException();

            // ~all skips the date predicate entirely, so rows without a date are included too.
            var result = search == "~all"
                ? repository.Query<Holiday>()
                : repository.Query<Holiday>().Where(x => x.DateTime != null && (x.DateTime >= dateFrom && x.DateTime <= dateTo));

            if (options.OrderBy != null)
            {
                result = options.OrderBy.ApplyTo(result);    
            }

            // Ordering is applied before skip and top so that pages follow the requested sort.
            if (options.Skip != null)
            {
                result = options.Skip.ApplyTo(result, new ODataQuerySettings());    
            }

            if (options.Top != null)
            {
                result = options.Top.ApplyTo(result, new ODataQuerySettings());    
            }

            return result;
        }
    }
}
