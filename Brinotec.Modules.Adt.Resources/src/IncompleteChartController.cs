/*
 * Serves incomplete chart records, either one by id or through a search limited to the caller's
 * facility. The search first chooses one of three base queries, using the search term and a
 * literal IsChartIncomplete clause in the raw filter text. It then adds the client's OData filter,
 * ordering, skip and top, in that order. Nothing runs until the returned IQueryable is enumerated.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.OData.Query;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class IncompleteChartController : ApiController
    {
        private readonly IQueryRepository repository;
        private readonly RequestContext context;

        public IncompleteChartController(IQueryRepository repository, RequestContext context)
        {
            this.repository = repository;
            this.context = context;
        }

        public IncompleteChart Get(long id)
        {
            return repository.GetById<IncompleteChart>(id);
        }

        [HttpGet]
        public IQueryable<IncompleteChart> Search(
            ODataQueryOptions<IncompleteChart> options, string search)
        {
            // context.Facility must hold numeric text, because long.Parse throws on anything else.
            long division = long.Parse(context.Facility);
            IQueryable<IncompleteChart> dataList;

            // The raw filter is matched as exact text, so a clause written with different spacing
            // falls through to the last branch. Here the name match counts only providers that are
            // neither deleted nor resolved.
            if (options.Filter != null && options.Filter.RawValue.Contains("IsChartIncomplete eq true") && search != "~all")
            {
                dataList = repository.Query<IncompleteChart>()
                    .Where(x => x.Location == division && x.DeleteDate == null && x.Providers.Any(prv => prv.ProviderName.StartsWith(search.ToUpper()) && prv.DateDeleted == null && prv.DateResolved == null));
            }
            else if (options.Filter != null && options.Filter.RawValue.Contains("IsChartIncomplete eq false") && search != "~all")
            {
                // Mirrors the branch above, except that the matching provider must already be
                // resolved.
                dataList = repository.Query<IncompleteChart>()
                    .Where(x => x.Location == division && x.DeleteDate == null && x.Providers.Any(prv => prv.ProviderName.StartsWith(search.ToUpper()) && prv.DateDeleted == null && prv.DateResolved != null));
            }
            else
            {
                // "~all" drops provider matching altogether. Any other term matches a provider
                // whose name starts with the uppercased term, whatever its deleted or resolved
                // state; e.g. "smi" becomes "SMI" and matches "SMITH".
                dataList = search == "~all"
                ? repository.Query<IncompleteChart>().Where(x => x.Location == division && x.DeleteDate == null)
                : repository.Query<IncompleteChart>()
                .Where(x => x.Location == division && x.DeleteDate == null && x.Providers.Any(prv => prv.ProviderName.StartsWith(search.ToUpper())));
            }

            if (options.Filter != null)
            {
                // The whole client filter is still applied, including the IsChartIncomplete
                // clause, on top of the provider condition chosen above. The cast is needed
                // because Filter.ApplyTo returns a non-generic IQueryable.
                dataList = (IQueryable<IncompleteChart>)options.Filter.ApplyTo(dataList, new ODataQuerySettings());
            }

            if (options.OrderBy != null)
            {
                dataList = options.OrderBy.ApplyTo(dataList);
            }

            if (options.Skip != null)
            {
                // Skip comes before Top, so $skip=20&$top=10 returns rows 21 to 30 of the ordered
                // result.
                dataList = options.Skip.ApplyTo(dataList, new ODataQuerySettings());
            }

            if (options.Top != null)
            {
                dataList = options.Top.ApplyTo(dataList, new ODataQuerySettings());
            }

            return dataList;
        }

    }
}
