/*
 * Searches PrfLocalFlag rows by name prefix, or returns them all for "~all". The result is an
 * IQueryable that the [Queryable] attribute lets Web API refine with the caller's OData options.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using System.Linq;
namespace Brinotec.Modules.PatientProfile.Resources
{
    public class LocalFlagsController : ApiController
    {
        public LocalFlagsController(IQueryRepository queryRepository)
        {
            QueryRepository = queryRepository;
        }

        public IQueryRepository QueryRepository { get; set; }

        [HttpGet]
        [Queryable]
        public IQueryable<Models.PrfLocalFlag> Search(string search)
        {
            // The search is upper-cased before the prefix match, e.g. "abc" matches names starting
            // with "ABC".
            return (search != "~all") ?
                QueryRepository.Query<Models.PrfLocalFlag>().Where(x => x.Name.StartsWith(search.ToUpper())) :
                QueryRepository.Query<Models.PrfLocalFlag>();
        }
    }
}
