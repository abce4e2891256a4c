/*
 * Lists in-service wards that belong to the caller's institution, optionally narrowed by a name
 * prefix, as a queryable open to OData options.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.OData.Query;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Common.Resources
{
    public class WardsController : ApiController
    {
        private readonly RequestContext requestContext;
        private readonly IQueryRepository repository;

        public WardsController(RequestContext requestContext,  IQueryRepository repository)
        {
            this.requestContext = requestContext;
            this.repository = repository;
        }

        [Queryable, HttpGet]
        public IQueryable<Ward> Search(string search)
        {
            
            // The request's facility is read as the institution ID that every ward is compared
            // against.
            var institutionId = System.Convert.ToInt64(requestContext.Facility);

            // Unlike PersonController, the prefix is matched exactly as given, without
            // upper-casing.
            if (search != "~all")
                return (from ward in repository.Query<Ward>()
                        where ((ward.Division.Institution.ID == institutionId) && !ward.CurrentlyOutOfService) &&
                               ward.Name.StartsWith(search)
                        orderby ward.Name
                        select ward);
            // "~all" keeps the same institution and in-service filters and drops only the name
            // prefix. Both branches sort by name.
            return (from ward in repository.Query<Ward>()
                    where ((ward.Division.Institution.ID == institutionId) && !ward.CurrentlyOutOfService)
                    orderby ward.Name
                    select ward);
        }
    }
}
