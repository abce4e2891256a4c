/*
 * Lists cancellation reasons as an OData-queryable sequence taken from the repository.
 */
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.Scheduling.Models;
using System.Linq;
using System.Web.Http;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class CancellationReasonsController : ApiController
    {
        private readonly IQueryRepository repository;

        public CancellationReasonsController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        ///     returns an IQueryable of cancellation reason
        /// </summary>
        [ApiDoc("Gets an IQueryable of active cancellation reasons from the BMW.CANCELLATION_REASONS table")]
        [Queryable]
        public IQueryable<CancellationReasons> Get()
        {
            // Only reasons with a null Inactive value are returned; any value there marks a reason
            // as inactive and hides it.
            return repository
                .Query<CancellationReasons>()
                .Where(x => x.Inactive == null);
        }
    }
}
