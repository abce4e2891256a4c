/*
 * Serves a language lookup shaped like the community search. "~all" returns the repository query
 * with OData options composed onto it. Any other text is matched against names and language codes,
 * and the matches are loaded into a list. Rows whose name starts with the search come first,
 * sorted by name, followed by other matches. Each row then gets a DisplayName, and $filter,
 * $orderby, $skip and $top run over that list.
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
    public class LanguageController : ApiController
    {
        public IQueryRepository Repository;

        /// <summary>
        /// Unanchored, but combined with the length check below it accepts exactly three letters,
        /// e.g. "eng" but not "en1" or "engl".
        /// </summary>
        public const string IsoCodeRE = "[a-zA-Z]{3}";

        public LanguageController(IQueryRepository repository)
        {
            Repository = repository;
        }

        [HttpGet]
        [ApiDoc("Gets an IQueryable of languages from the BMW.LANGUAGES table")]
        [ApiParameterDoc("search", "Two or more character string")]
        public IQueryable<Models.Languages> Search(ODataQueryOptions options, string search)
        {
            var result = new List<Models.Languages>();
            if (search == "~all")
            {
                // The query is not sorted here, so any order comes only from a $orderby option.
                var queryable = Repository.Query<Models.Languages>();
				if (options.Filter != null)
					queryable = (IQueryable<Models.Languages>)options.Filter.ApplyTo(queryable, new ODataQuerySettings());
				if (options.OrderBy != null)
					queryable = options.OrderBy.ApplyTo(queryable);
				if (options.Skip != null)
					queryable = options.Skip.ApplyTo(queryable, new ODataQuerySettings());
				if (options.Top != null)
					queryable = options.Top.ApplyTo(queryable, new ODataQuerySettings());

				return queryable;
            }
            if ((Regex.IsMatch(search, IsoCodeRE)) && search.Length == 3 && (search != "~all"))
            {
                // A three-letter search also matches the ISO 639-2 field by substring. The query
                // stays deferred, so each Where below runs it against the repository again.
                var soundex =
                    Repository.Query<Models.Languages>().Where(
                        a => a.Name.StartsWith(search.ToUpper()) || a.CensusCode.Equals(search.ToUpper()) || a.Iso6391Code.Equals(search.ToUpper()) || a.Iso6392Code.Contains(search.ToUpper()));

                result =
                    soundex.Where(x => x.Name.ToUpper()
                        .StartsWith(search.ToUpper())).OrderBy(x => x.Name)
                        .ToList();
                // After the name matches, only rows whose ISO 639-2 field contains the search are
                // appended. A row matched only by census or ISO 639-1 code is therefore not added.
                result.AddRange(
                    soundex.Where(
                        x => !result.Contains(x) && x.Iso6392Code.Replace(" ", ",").Contains(search.ToUpper())));
                // For a row whose name does not start with the search, the display is the
                // upper-cased search, two spaces and the name, e.g. "ABC  " followed by the name.
                result.ForEach(x => x.DisplayName = (x.Name.StartsWith(search.ToUpper())) ? x.Name : search.ToUpper() + "  " + x.Name);
            }
            else
            {
                // Other searches match a name prefix or an exact census or ISO 639-1 code, and
                // ToList loads them at once.
                var soundex = search == "~all" ? Repository.Query<Models.Languages>().ToList() :
                Repository.Query<Models.Languages>().Where(
                    a => a.Name.StartsWith(search.ToUpper()) || a.CensusCode.Equals(search.ToUpper()) || a.Iso6391Code.Equals(search.ToUpper())).ToList();
                result =
                    soundex.Where(x => x.Name.ToUpper()
                        .StartsWith(search.ToUpper())).OrderBy(x => x.Name)
                        .ToList();
                // Appends every remaining match, so code-only matches follow the sorted name
                // matches in their loaded order.
                result.AddRange(soundex.Where(x => !result.Contains(x)));
                if (search == "~all")
                {
                    result.ForEach(x => x.DisplayName = x.Name);
                }
                else
                {
                    result.ForEach(x => x.DisplayName = (x.Name.StartsWith(search.ToUpper())) ? x.Name : search.ToUpper() + "  " + x.Name);
                }
            }
			// OData options run over the built list in the order filter, orderby, skip, top, after
			// the name-first ordering above.
			var results = result.AsQueryable();
			if (options.Filter != null)
				results = (IQueryable<Models.Languages>)options.Filter.ApplyTo(results, new ODataQuerySettings());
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
