/*
 * Answers tribe lookups over Web API. Search decodes its parameter and then takes one of three
 * paths: "~all" lists tribes that are not marked unused, a search containing a digit matches code
 * prefixes, and any other text matches name or keyword prefixes. The "~all" path keeps the
 * repository query deferred. The other two paths load a list, set each tribe's DisplayName, and
 * then apply the OData filter, orderby, skip and top in memory, in that order.
 */
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.PatientProfile.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.Http.OData;
using System.Web.Http.OData.Query;
using System.Text.RegularExpressions;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class TribeController : ApiController
    {
        /// <summary>
        /// The constructor sets this field, and every query in Search goes through it.
        /// </summary>
        public IQueryRepository Repository;
                
        /// <summary>
        /// The pattern is unanchored, so any search with at least one digit anywhere, such as "A5",
        /// takes the code path.
        /// </summary>
        public const string CodeRE = "[0-9]{1}";
        
        public TribeController(IQueryRepository repository)
        {
            Repository = repository;
        }

        [HttpGet]
        [ApiDoc("Gets an IQueryable of tribes by name and code from the BMW.TRIBE table")]
        [ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<Tribe> Search(ODataQueryOptions options, string search)
        {
            List<Tribe> result = new List<Tribe>();
            search = DataEncoder.DecodeParameter(search);

            if (search == "~all")
            {
                // A null TribeUnused counts as in use. The OData options below compose onto this
                // deferred query rather than onto a loaded list.
                var query = Repository.Query<Tribe>().Where(a => (a.TribeUnused == null || a.TribeUnused.Value == false)).OrderBy(x => x.Name ).AsQueryable();
                if (options.Filter != null)
                {
                    // Filter.ApplyTo returns a non-generic IQueryable, hence the cast.
                    query = (IQueryable<Tribe>)options.Filter.ApplyTo(
                        query,
                        new ODataQuerySettings());
                }
                if (options.OrderBy != null)
                {
                    query = options.OrderBy.ApplyTo<Tribe>(query);
                }
                if (options.Skip != null)
                {
                    query = options.Skip.ApplyTo<Tribe>(query, new ODataQuerySettings());
                }
                if (options.Top != null)
                {
                    query = options.Top.ApplyTo<Tribe>(query, new ODataQuerySettings());
                }
                return query;
            }
            else if( Regex.IsMatch(search, CodeRE) && search.Length >= 1 && search != "~all")
            {
                // Matches the code prefix against the upper-cased search and applies no
                // TribeUnused condition. For code "5A" and name "X", DisplayName becomes "5A  X",
                // with two spaces.
                result = Repository.Query<Tribe>().Where(a => (a.Code.StartsWith(search.ToUpper()))).OrderBy(x => x.Code).ToList();
                result.ForEach(x =>
                {
                    x.DisplayName = x.Code.ToUpper() + "  " + x.Name;
                }
                );
            }
            else
            {
                var list =   search == "~all" ?
                Repository.Query<Tribe>().Where(a => (a.TribeUnused == null || a.TribeUnused.Value == false)).OrderBy(x => x.Name).ToList()
                :Repository.Query<Tribe>().Where(a => (a.Name.StartsWith(search.ToUpper()) || a.Keyword.Any(z=>z.StartsWith(search.ToUpper()))) && (a.TribeUnused== null || a.TribeUnused.Value == false)).OrderBy(x => x.Name).ToList();
                
                foreach (var item in list)
                {
                    // A name match shows the name alone; otherwise the first keyword that matches
                    // is shown before the name. The last branch puts the search text before the
                    // name when neither case-sensitive check matches.
                    if (item.Name.StartsWith(search.ToUpper()))
                    {
                        item.DisplayName = item.Name;
                    }
                    else
                    {
                        var matchingKeyword = item.Keyword.FirstOrDefault(x=> x.StartsWith(search.ToUpper()));
                        if(matchingKeyword!=null)
                        {
                            item.DisplayName = matchingKeyword + "  " + item.Name;
                        }
                        else
                        {
                            item.DisplayName = search.ToUpper() + "  " + item.Name;
                        }
                    }
                }
                // Name-prefix matches come first, ordered by ID, and keyword-only matches follow,
                // also by ID. For search "AB" with ABC (ID 3), ABA (ID 5) and keyword-only ZED (ID
                // 1), the order is ABC, ABA, ZED. Without ZED, the name group is sorted by name:
                // ABA, ABC.
                result = list.Where(x => x.Name.ToUpper().StartsWith(search.ToUpper())).OrderBy(x => x.ID).ToList();
               
                var others = list.Where(x => !result.Contains(x)).OrderBy(x => x.ID).ToList();
                if (others.Count == 0)
                {
                    result = result.OrderBy(x => x.Name).ToList();
                }
                result.AddRange(others);
            }
            // Skip is applied before top, so top limits the page that starts after the offset.
            var tribes = result.AsQueryable();
            if (options.Filter != null)
            {
                tribes = (IQueryable<Tribe>)options.Filter.ApplyTo(
                    tribes,
                    new ODataQuerySettings());
            }
            if (options.OrderBy != null)
            {
                tribes = options.OrderBy.ApplyTo<Tribe>(tribes);
            }
            if (options.Skip != null)
            {
                tribes = options.Skip.ApplyTo<Tribe>(tribes, new ODataQuerySettings());
            }
            if (options.Top != null)
            {
                tribes = options.Top.ApplyTo<Tribe>(tribes, new ODataQuerySettings());
            }
            return tribes;
        }

    }
}
