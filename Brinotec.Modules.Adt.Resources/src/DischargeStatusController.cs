/*
 * Lists discharge statuses whose Reserved field is null, so reserved entries never reach the
 * client, and [Queryable] lets callers add OData filtering, ordering and paging.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class DischargeStatusController : ApiController
    {
        private readonly IQueryRepository repository;

        public DischargeStatusController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [Queryable]
        public IQueryable<DischargeStatus> Get()
        {
            return repository.Query<DischargeStatus>().Where(x => x.Reserved == null);
        }
    }
}
