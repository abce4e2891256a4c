/*
 * Returns every PrfNationalFlag as an unfiltered IQueryable. The [Queryable] attribute lets Web
 * API apply the caller's OData query options, so any filtering, sorting or paging happens there.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using System.Linq;
namespace Brinotec.Modules.PatientProfile.Resources
{
    public class NationalFlagsController : ApiController
    {
        public NationalFlagsController(IQueryRepository queryRepository)
        {
            QueryRepository = queryRepository;
        }

        public IQueryRepository QueryRepository { get; set; }

        [Queryable]
        public IQueryable<Models.PrfNationalFlag> Get()
        {
            return QueryRepository.Query<Models.PrfNationalFlag>();
        }
    }
}
