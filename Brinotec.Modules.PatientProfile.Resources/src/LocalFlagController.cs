/*
 * Returns the PrfLocalFlag whose ID equals the given number. It queries the repository instead of
 * calling GetById, and FirstOrDefault yields null when no row matches.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class LocalFlagController : ApiController
    {
        private readonly IQueryRepository repository;

        public LocalFlagController(IQueryRepository queryRepository)
        {
            repository = queryRepository;
        }

        public Models.PrfLocalFlag Get(long id)
        {
            return repository.Query<Models.PrfLocalFlag>()
                .FirstOrDefault(x => x.ID == id);
        }
    }
}
