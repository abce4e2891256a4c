/*
 * Searches transfer facilities by name prefix. "~all" returns every facility, and the Queryable
 * attribute applies OData options afterward.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class TransferFacilityController : ApiController
    {
        private readonly IQueryRepository queryRepository;

        public TransferFacilityController(IQueryRepository queryRepository)
        {
            this.queryRepository = queryRepository;
        }

        [Queryable]
        [HttpGet]
        public IQueryable<TransferFacility> Search(string search)
        {
            // Any value other than "~all" is used as an uppercased prefix; e.g. "mer" finds names
            // starting with "MER".
            if (search != "~all")
            {
                return queryRepository.Query<TransferFacility>().Where(x => x.Name.StartsWith(search.ToUpper()));
            }

            return queryRepository.Query<TransferFacility>();
        }
    }
}
