/*
 * Returns benefit coordinator cases with the request's OData query options applied by hand. The
 * action receives the parsed options and layers filter, order, skip and top onto the repository
 * query in that fixed order, adding only the parts the request actually supplied.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class BenefitCoordinatorCaseController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;

            public BenefitCoordinatorCaseController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion
    
        [ApiDoc("Gets an IQueryable of benefit coordinator cases from the AG_BENEFIT_COORDINATOR_CASES_VIEW table")]
        [PatientLogging]
        public IQueryable<BenefitCoordinatorCase> Get(System.Web.Http.OData.Query.ODataQueryOptions options)
        {
            // Starts with no restriction, so a request carrying no query options returns every
            // case.
            IQueryable<BenefitCoordinatorCase> queryResults = repository.Query<BenefitCoordinatorCase>();

            if (options.Filter != null)
            {
               // The non-generic Filter.ApplyTo returns a plain IQueryable, hence the cast back.
               // Each step passes fresh default settings.
               queryResults = (IQueryable<BenefitCoordinatorCase>)options.Filter.ApplyTo(queryResults, new System.Web.Http.OData.Query.ODataQuerySettings());  
            }
            

            if (options.OrderBy != null)
            {
                queryResults = options.OrderBy.ApplyTo<BenefitCoordinatorCase>(queryResults);
            }

            // Skip follows OrderBy and precedes Top, so paging runs over the sorted sequence. For
            // example, $skip=20 with $top=10 yields items 21 to 30 of the ordering.
            if (options.Skip != null)
            {
                queryResults = options.Skip.ApplyTo<BenefitCoordinatorCase>(queryResults, new System.Web.Http.OData.Query.ODataQuerySettings());
            }

            if (options.Top != null)
            {
                queryResults = options.Top.ApplyTo<BenefitCoordinatorCase>(queryResults, new System.Web.Http.OData.Query.ODataQuerySettings()); 
            }
            
            return queryResults;
        }
    }
}
