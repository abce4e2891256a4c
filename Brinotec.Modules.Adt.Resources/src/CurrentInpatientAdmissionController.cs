/*
 * Serves inpatient admissions either singly by ID or as a list limited to the request's facility,
 * applying the OData filter, order, skip and top options by hand in that order.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class CurrentInpatientAdmissionController : ApiController
    {
        private readonly IQueryRepository repository;
        private readonly RequestContext context;

        public CurrentInpatientAdmissionController(IQueryRepository repository, RequestContext context)
        {
            this.repository = repository;
            this.context = context;
        }

        public CurrentInpatientAdmission Get(long id)
        {
            return repository.GetById<CurrentInpatientAdmission>(id);
        }

        public IQueryable<CurrentInpatientAdmission> Get(System.Web.Http.OData.Query.ODataQueryOptions options)
        {
            // The facility text is parsed as the institution ID, and a value that is not numeric
            // makes long.Parse throw.
            var institutionId = long.Parse(context.Facility);

            // Only admissions whose current ward's division belongs to this institution are kept,
            // before any client filter is applied.
            var current = repository.Query<CurrentInpatientAdmission>().Where(x => x.CurrentWardLocation.Division.Institution.ID == institutionId);

            if (options.Filter != null)
            {
                current = (IQueryable<CurrentInpatientAdmission>)options.Filter.ApplyTo(current, new System.Web.Http.OData.Query.ODataQuerySettings());
            }

            if (options.OrderBy != null)
            {
                current = options.OrderBy.ApplyTo(current);
            }

            // Skip is applied before top so that paging works: $skip=20&$top=10 yields rows 21 to
            // 30 of the filtered, ordered set.
            if (options.Skip != null)
            {
                current = options.Skip.ApplyTo(current, new System.Web.Http.OData.Query.ODataQuerySettings());
            }

            if (options.Top != null)
            {
                current = options.Top.ApplyTo(current, new System.Web.Http.OData.Query.ODataQuerySettings());
            }

            return current;
        }
    }
}
