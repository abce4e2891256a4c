/*
 * Looks up ADT forms by exact name, or returns all of them for the value "~all", with [Queryable]
 * applying further OData options.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class AdtFormsController : ApiController
    {
        private readonly IQueryRepository repository;

        public AdtFormsController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [Queryable]
        [HttpGet]
        public IQueryable<AdtForms> Search(string search)
        {
            // The term is trimmed and upper-cased before the exact match, so " admit " is compared
            // as "ADMIT".
            return search != "~all" ? repository.Query<AdtForms>().Where(x => x.Name == search.Trim().ToUpper()) : repository.Query<AdtForms>();
        }
    }
}
