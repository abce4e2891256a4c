/*
 * Searches clinics by name for the current request's facility and sorts them by name. Only clinics
 * whose type extension id is "1" and whose institution is that facility or unset are returned.
 * [Queryable] lets callers apply further OData options.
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
    public class SchedulingClinicController : ApiController
    {
        private readonly IQueryRepository repository;

        private readonly RequestContext requestContext;

        public SchedulingClinicController(IQueryRepository repository, RequestContext requestContext)
        {
            this.repository = repository;
            this.requestContext = requestContext;
        }

        /// <summary>
        /// Search for a clinic by name from the BMW.HOSPITAL_LOCATION table
        /// </summary>
        /// <param name="search">Two of more character string</param>
        [Queryable]
        [HttpGet]
        [ApiDoc("Search for a clinic by name from the BMW.HOSPITAL_LOCATION table")]
        [ApiParameterDoc("search" , "Two of more character string")]
        public IQueryable<SchedulingClinic> Search(string search)
        {
            // The search text is decoded before validation, so an encoded value that decodes to
            // blank is rejected as well.
            search = Brinotec.Infrastructure.Util.DataEncoder.DecodeParameter(search);
            if (string.IsNullOrWhiteSpace(search))
                throw new ArgumentNullException();

            // ~all skips the name test. Otherwise the search text is trimmed and upper-cased while
            // Name is used as stored, so a search for " card " becomes CARD and matches only names
            // that contain CARD.
            return search == "~all"
                ? repository.Query<SchedulingClinic>().Where(
                    x =>
                        x.TypeExtension.Id == "1" &&
                        (x.Institution.ID == Convert.ToInt64(requestContext.Facility) || x.Institution == null)).OrderBy(x=>x.Name)
                : repository.Query<SchedulingClinic>()
                    .Where(
                        x =>
                            x.Name.Contains(search.Trim().ToUpper()) && x.TypeExtension.Id == "1" &&
                            (x.Institution.ID == Convert.ToInt64(requestContext.Facility) || x.Institution == null)).OrderBy(x => x.Name);
        }

    }
}
