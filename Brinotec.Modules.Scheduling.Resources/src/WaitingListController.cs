/*
 * Web API endpoint that exposes waiting list entries from the query repository as an IQueryable
 * that has not yet run.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class WaitingListController : ApiController
    {
        private readonly IQueryRepository repository;

        public WaitingListController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// The Queryable attribute lets client query options such as filtering, ordering and paging
        /// be applied to the returned IQueryable before it runs.
        /// </summary>
        [Queryable]
        [ApiDoc("Gets an IQueryable of waiting list items from the BMW.WAITING_LIST table")]
        public IQueryable<WaitingList> Get()
        {
            return repository.Query<WaitingList>();
        }
    }
}
