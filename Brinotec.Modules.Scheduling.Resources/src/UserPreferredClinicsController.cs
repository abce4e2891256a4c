/*
 * Web API endpoint that returns the current user's scheduling resource access rows, limited to
 * resources whose hospital location belongs to the institution matching the request's facility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class UserPreferredClinicsController : ApiController
    {
        private readonly RequestContext context;
        private readonly IQueryRepository repository;

        public UserPreferredClinicsController(RequestContext context, IQueryRepository repository)
        {
            this.context = context;
            this.repository = repository;
        }
        
        [ApiDoc("Gets the list of the user's clinics from the BMW.BSDX_RESOURCE_USER table")]
        public List<SchedulingResourceAccess> Get()
        {
            // Without a user on the request context, the action returns null rather than an empty
            // list.
            if (!context.User.HasValue)
            {
                return null;
            }

            var userId = context.User.Value;
            // The facility from the request context is converted to a long so it can be compared
            // with the institution ID. Both conditions sit in one Where, so a row must match both
            // the user and the facility.
            var facility = Convert.ToInt64(context.Facility);
            return repository.Query<SchedulingResourceAccess>().Where(x => x.UserId == userId && x.Resource.HospitalLocation.Institution.ID == facility).ToList();
        }
        
    }
}
