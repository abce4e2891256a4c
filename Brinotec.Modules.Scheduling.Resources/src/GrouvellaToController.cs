/*
 * Searches resource groups by name, limited to hospital locations whose institution is the
 * facility of the current request. The [Queryable] attribute lets callers add OData options to the
 * returned query.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Models;
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class GrouvellaToController : ApiController
    {
        private readonly IQueryRepository repository;

        private readonly RequestContext requestContext;

        public GrouvellaToController(IQueryRepository repository, RequestContext requestContext)
        {
            this.repository = repository;
            this.requestContext = requestContext;
        }

        /// <summary>
        /// Gets and IQueryable of resource groups by name from the BMW.BSDX_RESOURCE table
        /// </summary>
        /// <param name="search">Two of more character string</param>
        [Queryable]
        [HttpGet]
        [ApiDoc("Gets and IQueryable of resource groups by name from the BMW.BSDX_RESOURCE table")]
        [ApiParameterDoc("search" ,"Two of more character string")]
        public IQueryable<ResourceGrouvellaTo> Search(string search)
        {
            // Null, empty or whitespace search text throws ArgumentNullException before any query
            // is built.
            if (string.IsNullOrWhiteSpace(search))
                throw new ArgumentNullException();

            // ~all returns every group for the facility. Any other text matches anywhere in the
            // name regardless of case, because both sides are upper-cased. The facility string is
            // converted to a 64-bit number for the institution comparison.
            return search == "~all"
                ? repository.Query<ResourceGrouvellaTo>().Where(x => x.HospitalLocation.Institution.ID == Convert.ToInt64(requestContext.Facility) && x.HospitalLocation != null)
                : repository.Query<ResourceGrouvellaTo>().Where(x => x.Name.ToUpper().Contains(search.ToUpper()) && (x.HospitalLocation.Institution.ID == Convert.ToInt64(requestContext.Facility) && x.HospitalLocation != null));
        }
    }
}
