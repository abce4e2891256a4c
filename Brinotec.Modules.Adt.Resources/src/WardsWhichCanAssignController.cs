/*
 * Lists the wards allowed to take assignments for one room bed, as a query the Queryable attribute
 * can extend.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class WardsWhichCanAssignController : ApiController 
    {
        private readonly IQueryRepository repository;

        public WardsWhichCanAssignController(IQueryRepository repository) {
            this.repository = repository;
        }

        [Queryable]
        public IQueryable<WardsWhichCanAssign> Get(long id)
        {
            // The id is matched against RoomBed, not against a ward id.
            return repository.Query<WardsWhichCanAssign>().Where(x => x.RoomBed == id);
        }
    }
}
