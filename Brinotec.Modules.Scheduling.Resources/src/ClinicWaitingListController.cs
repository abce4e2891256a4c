/*
 * Lists the waiting list entries for one clinic and applies OData query options by hand. The
 * clinic restriction comes first, then the filter, ordering, skip and top in that order, so paging
 * always works on the clinic's filtered and sorted rows.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Models;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.OData;
using  System.Web.Http.OData.Query;
namespace Brinotec.Modules.Scheduling.Resources
{
    public class ClinicWaitingListController : ApiController
    {
        private readonly IQueryRepository repository;

        public ClinicWaitingListController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Gets an IQueryable of waiting list items by clinic id from the BMW.BSDX_WAITING_LIST_VIEW table
        /// </summary>
        /// <param name="id">HOSPITAL_LOCATION IEN</param>
        [ApiDoc("Gets an IQueryable of waiting list items by clinic id from the BMW.BSDX_WAITING_LIST_VIEW table")]
        [ApiParameterDoc("id" ,"HOSPITAL_LOCATION IEN")]
        public IQueryable<ClinicWaitingList> Get(ODataQueryOptions options, string id)
        {
            var result = repository.Query<ClinicWaitingList>().Where(x => x.Clinic.ID == id);

            if (options.Filter != null)
            {
                // FilterQueryOption.ApplyTo returns a non-generic IQueryable, so the result is
                // cast back to let the typed options below chain onto it.
                result = (IQueryable<ClinicWaitingList>)options.Filter.ApplyTo(result, new ODataQuerySettings());    
            }

            if (options.OrderBy != null)
            {
                result = options.OrderBy.ApplyTo(result);    
            }

            // Skip must come before Top: with $skip=20 and $top=10 the result is rows 21 to 30 of
            // the sorted list, while the reverse order would take ten rows and then skip them all.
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
