/*
 * Serves single ward location lookups by id and a facility-scoped name search that returns an
 * unexecuted query for the Queryable attribute to extend.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class WardLocationsController : ApiController 
    {
        private readonly IQueryRepository repository;
        private readonly RequestContext context;

        public WardLocationsController(IQueryRepository repository, RequestContext context) {
            this.repository = repository;
            this.context = context;
        }

        public WardLocation Get(long id)
        {
            // Whatever the repository returns for an unknown id is passed straight back.
            return repository.GetById<WardLocation>(id);
        }

        [Queryable]
        [HttpGet]
        public IQueryable<WardLocation> Search(string search)
        {
            
            // Unlike the configuration search, the term is used as received, with no decoding
            // before the "~all" check.
            var facility = long.Parse(context.Facility);
            return search == "~all"
                       ? repository.Query<WardLocation>().Where(x => x.Division != null && x.Division.Institution.ID == facility)
                       : repository.Query<WardLocation>().Where(x => (x.Division != null && x.Division.Institution.ID == facility) && x.Name.StartsWith(search.ToUpper()));
        }
    }
}
