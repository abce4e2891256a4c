/*
 * Searches scheduling resources for the current request's facility, matching the search text
 * against either the resource name or its hospital location name, and sorts the results by
 * resource name.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Core;

using Brinotec.Infrastructure.Documentation;
using Brinotec.Modules.Scheduling.Models;
namespace Brinotec.Modules.Scheduling.Resources
{
    public class SchedulingResourceController : ApiController
    {
        private readonly RequestContext context;

        private readonly IQueryRepository repository;

        public SchedulingResourceController(IQueryRepository repository, RequestContext context)
        {
            this.repository = repository;
            this.context = context;
        }

        /// <summary>
        /// Search for a clinic by name filtered by division
        /// from the BMW.BSDX_RESOURCE table.
        /// </summary>
        /// <param name="search">Two of more character string</param>
        [Queryable]
        [HttpGet]
        [ApiDoc("Search for a clinic by name filtered by division from the BMW.BSDX_RESOURCE table")]
        [ApiParameterDoc("search" , "Two of more character string")]
        public IQueryable<SchedulingResource> SearchByDivision(string search)
        {
            // Int64.Parse throws FormatException when the facility is not numeric and
            // ArgumentNullException when it is null, and both happen before any query is built.
            var facility = Int64.Parse(context.Facility);
            
            // Resources without a hospital location are excluded in both branches. ~all returns
            // every resource for the facility. Other text matches in either name regardless of
            // case, so BLUE finds a resource named Blue Team and also a resource at a location
            // named Blue Clinic.
            return search == "~all"
                ? repository.Query<SchedulingResource>().Where(x => x.HospitalLocation != null && x.HospitalLocation.Institution.ID == facility).OrderBy(x => x.Name)
                : repository.Query<SchedulingResource>()
                    .Where(
                        x =>
                            x.HospitalLocation != null && x.HospitalLocation.Institution.ID == facility &&
                            (x.HospitalLocation.Name.ToUpper().Contains(search.ToUpper())
                            || x.Name.ToUpper().Contains(search.ToUpper()))).OrderBy(x => x.Name);
        }

    }
}
