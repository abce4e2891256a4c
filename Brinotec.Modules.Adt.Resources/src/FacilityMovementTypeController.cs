/*
 * Serves active facility movement types, either for one transaction type ID or by name search,
 * with [Queryable] applying further OData options.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class FacilityMovementTypeController : ApiController
    {
        private readonly IQueryRepository repository;

        public FacilityMovementTypeController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [Queryable]
        public IQueryable<FacilityMovementType> Get(string id)
        {
            return repository.Query<FacilityMovementType>().Where(x => x.Active == true && x.TransactionType.Id == id);
        }

        [Queryable]
        [HttpGet]
        public IQueryable<FacilityMovementType> Search(string search)
        {
            // The term is trimmed before the "~all" test, so " ~all " also returns every active
            // type; any other term becomes an upper-cased name prefix, and " tr" matches names
            // starting with "TR".
            if (search.Trim() != "~all")
            {
                return repository.Query<FacilityMovementType>().Where(x => x.Active == true && x.Name.StartsWith(search.Trim().ToUpper()));
            }

            return repository.Query<FacilityMovementType>().Where(x => x.Active == true);
        }
    }
}
