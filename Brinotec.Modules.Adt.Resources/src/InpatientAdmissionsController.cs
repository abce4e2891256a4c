/*
 * Exposes inpatient admissions in three ways: all admissions of one patient, discharged admissions
 * in the caller's institution, and all admissions in the caller's institution. The two
 * institution-scoped actions reach the institution through the ward location, then the division,
 * then the institution. They then add the client's OData filter, ordering, skip and top in that
 * order. The patient action leaves its query options to the Queryable attribute instead.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.OData.Query;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class InpatientAdmissionsController : ApiController
    {
        private readonly IQueryRepository repository;
        private readonly RequestContext context;

        public InpatientAdmissionsController(IQueryRepository repository, RequestContext context)
        {
            this.repository = repository;
            this.context = context;
        }


        /// <summary>
        /// Queryable applies the request's OData options after the action returns, so this action
        /// only narrows the admissions by patient ID.
        /// </summary>
        [Queryable]
        public IQueryable<InpatientAdmission> Get(string id)
        {
            return repository.Query<InpatientAdmission>().Where(x => x.Patient.ID == id);
        }

        [HttpGet]
        public IQueryable<InpatientAdmission> GetDischargedMovements(ODataQueryOptions<InpatientAdmission> options, string search)
        {
            // context.Facility must hold numeric text, because long.Parse throws otherwise.
            long institutionId = long.Parse(context.Facility);

            // A non-null DischargeCheckOutMovement is what marks an admission as discharged here.
            IQueryable<InpatientAdmission> dataList = repository.Query<InpatientAdmission>()
                                        .Where(x => x.DischargeCheckOutMovement != null && x.WardLocation.Division.Institution.ID == institutionId);

            if (options.Filter != null)
            {
                // The cast is needed because Filter.ApplyTo returns a non-generic IQueryable.
                dataList = (IQueryable<InpatientAdmission>)options.Filter.ApplyTo(dataList, new ODataQuerySettings());
            }

            if (options.OrderBy != null)
            {
                // Ordering comes before Skip and Top so that paging slices the ordered rows;
                // without $orderby, pages follow whatever order the store returns.
                dataList = options.OrderBy.ApplyTo(dataList);
            }

            if (options.Skip != null)
            {
                dataList = options.Skip.ApplyTo(dataList, new ODataQuerySettings());
            }

            if (options.Top != null)
            {
                dataList = options.Top.ApplyTo(dataList, new ODataQuerySettings());
            }

            return dataList;
        }
        
        [HttpGet]
        public IQueryable<InpatientAdmission> Get(ODataQueryOptions<InpatientAdmission> options)
        {
            long institutionId = long.Parse(context.Facility);

            // Same institution scoping, but with no discharge condition, so current and discharged
            // admissions are both included.
            IQueryable<InpatientAdmission> filterData = repository.Query<InpatientAdmission>()
                    .Where(x => x.WardLocation.Division.Institution.ID == institutionId);

            if (options.Filter != null)
            {
                filterData = (IQueryable<InpatientAdmission>)options.Filter.ApplyTo(filterData, new ODataQuerySettings());
            }
            if (options.OrderBy != null)
            {
                filterData = options.OrderBy.ApplyTo(filterData);
            }

            if (options.Skip != null)
            {
                filterData = options.Skip.ApplyTo(filterData, new ODataQuerySettings());
            }

            if (options.Top != null)
            {
                filterData = options.Top.ApplyTo(filterData, new ODataQuerySettings());
            }

            return filterData;
        }

    }
}
