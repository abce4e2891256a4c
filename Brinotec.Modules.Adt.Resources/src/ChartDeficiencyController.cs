/*
 * Returns one chart deficiency by its numeric ID, as loaded by the repository's GetById.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class ChartDeficiencyController : ApiController
    {
        private readonly IQueryRepository repository;

        public ChartDeficiencyController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        public ChartDeficiency Get(long id)
        {
            // Whatever GetById yields for an unknown ID is passed straight back to the caller.
            return repository.GetById<ChartDeficiency>(id);
        }
    }
}
