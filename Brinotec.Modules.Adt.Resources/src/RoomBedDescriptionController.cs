/*
 * Exposes room-bed descriptions over Web API. Get turns the numeric id into the string key the
 * repository expects. Search returns a composable query that the Queryable attribute lets callers
 * filter further.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class RoomBedDescriptionController : ApiController
    {
        private readonly IQueryRepository repository;
        private readonly RequestContext context;

        public RoomBedDescriptionController(IQueryRepository repository, RequestContext context)
        {
            this.repository = repository;
            this.context = context;
        }

        public RoomBedDescription Get(long id)
        {
            return repository.GetById<RoomBedDescription>(id.ToString());
        }

        /// <summary>
        /// The exact text ~all returns every description. Any other text becomes an upper-case
        /// prefix on Name, so rm1 matches names beginning RM1.
        /// </summary>
        [Queryable]
        [HttpGet]
        public IQueryable<RoomBedDescription> Search(string search)
        {
            // No blank check is made here. The text is upper-cased but not trimmed before the
            // prefix match.
            return search != "~all" ? repository.Query<RoomBedDescription>().Where(x => x.Name.StartsWith(search.ToUpper())) : repository.Query<RoomBedDescription>();
        }
    }
}
