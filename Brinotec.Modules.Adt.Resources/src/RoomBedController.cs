/*
 * Serves room-bed records by id and through a name-prefix search. The search decodes its term
 * first and uses it to pick the starting query: all beds, or those whose name starts with the
 * uppercased term. It then adds the client's OData filter, ordering, skip and top, in that order.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.OData.Query;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Infrastructure.Util;

namespace Brinotec.Modules.Adt.Resources
{
    public class RoomBedController : ApiController
    {
        private readonly IQueryRepository repository;

        public RoomBedController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        public RoomBed Get(long id)
        {
            return repository.GetById<RoomBed>(id);
        }

        [HttpGet]
        public IQueryable<RoomBed> Search(ODataQueryOptions<RoomBed> options, string search)
        {
            // Decoding runs before the "~all" check, so that comparison sees the decoded value.
            search = DataEncoder.DecodeParameter(search);
            IQueryable<RoomBed> dataList = search == "~all"
                 ? repository.Query<RoomBed>()
                : repository.Query<RoomBed>().Where(x => x.Name.StartsWith(search.ToUpper()));

            if (options.Filter != null)
            {
                // The cast is needed because Filter.ApplyTo returns a non-generic IQueryable.
                dataList = (IQueryable<RoomBed>)options.Filter.ApplyTo(dataList, new ODataQuerySettings());
            }

            if (options.OrderBy != null)
            {
                dataList = options.OrderBy.ApplyTo(dataList);
            }

            if (options.Skip != null)
            {
                // Skip comes before Top, so $skip=10&$top=5 returns rows 11 to 15.
                dataList = options.Skip.ApplyTo(dataList, new ODataQuerySettings());
            }

            if (options.Top != null)
            {
                dataList = options.Top.ApplyTo(dataList, new ODataQuerySettings());
            }

            return dataList;
        }

    }
}
