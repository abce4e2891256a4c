/*
 * Looks up active communities, either all of them or by a code or name prefix, then applies any
 * OData $filter, $orderby, $skip and $top the caller sent. For "~all", the options are composed
 * onto the repository query and returned without materializing it. Any other search is loaded into
 * a list and each row gets a DisplayName before the same options run over that list in memory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Http.OData;
using System.Web.Http.OData.Query;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class CommunityController : ApiController
    {
        private readonly IQueryRepository repository;

        /// <summary>
        /// Unanchored, so it matches three digits in a row anywhere in the text, e.g. both "123"
        /// and "x1234".
        /// </summary>
        public const string StcocommCodeRE = "[0-9]{3}";

        public CommunityController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [HttpGet]
        [ApiDoc("Gets an IQueryable of communities by name from the BMW.COMMUNITY table")]
        [ApiParameterDoc("search", "One or more character string")]
        public IQueryable<Models.Community> Search(ODataQueryOptions options, string search)
        {
            var dataset = new List<Models.Community>();
            if (search == "~all")
            {
                // Keeps only rows with no InactiveDate, sorted by name before any $orderby is
                // applied.
                var communities = repository.Query<Models.Community>()
                    .Where(a => a.InactiveDate==null).OrderBy(x => x.Name)
                    .AsQueryable();

				// Options run in the order filter, orderby, skip, top, so skip and top page over
				// rows that are already filtered and sorted.
				if (options.Filter != null)
					communities = (IQueryable<Models.Community>)options.Filter.ApplyTo(communities, new ODataQuerySettings());

				if (options.OrderBy != null)
					communities = options.OrderBy.ApplyTo(communities);
				if (options.Skip != null)
					communities = options.Skip.ApplyTo(communities, new ODataQuerySettings());
				if (options.Top != null)
					communities = options.Top.ApplyTo(communities, new ODataQuerySettings());

				return communities;
            }
            // A search such as "123" selects active rows whose StcocommCode starts with the
            // upper-cased text, ordered by code. A search such as "tuc" falls to the name branch,
            // which looks for names starting with "TUC".
            if ((Regex.IsMatch(search, StcocommCodeRE)) && search.Length >= 3 && (search != "~all"))
            {
                dataset =
                    repository.Query<Models.Community>().Where(
                        a => a.StcocommCode.StartsWith(search.ToUpper()) && a.InactiveDate == null).OrderBy(x => x.StcocommCode).ToList();
            }
            else
            {
                dataset = search == "~all" ? repository.Query<Models.Community>().Where(a =>a.InactiveDate==null).ToList() :
                    repository.Query<Models.Community>().Where(
                        a => a.Name.StartsWith(search.ToUpper()) && a.InactiveDate==null).OrderBy(x => x.Name).ToList();
            }
	        if (search == "~all")
	        {
				dataset.ForEach(x => x.DisplayName = x.Name);
	        }
	        else
	        {
				// A row whose name starts with the search shows its name alone. Any other row
				// shows its code, two spaces, then its name, e.g. "123  " followed by the name.
				dataset.ForEach(x => x.DisplayName = (x.Name.StartsWith(search.ToUpper())) ? x.Name : x.StcocommCode.ToUpper() + "  " + x.Name);
	        }
            // Same option order as above, now applied to the materialized list after the branch's
            // own ordering.
            var results = dataset.AsQueryable();
            if (options.Filter != null)
                results = (IQueryable<Models.Community>)options.Filter.ApplyTo(results, new ODataQuerySettings());
            if (options.OrderBy != null)
                results = options.OrderBy.ApplyTo(results);
            if (options.Skip != null)
                results = options.Skip.ApplyTo(results, new ODataQuerySettings());
            if (options.Top != null)
                results = options.Top.ApplyTo(results, new ODataQuerySettings());

            return results;
        }
    }
}
