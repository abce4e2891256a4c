/*
 * Returns every appointment status as a queryable taken straight from the repository, with no
 * filtering of its own; the Queryable attribute lets callers apply OData options to it.
 */
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.Scheduling.Models;
using System.Linq;
using System.Web.Http;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class AppointmentStatusController : ApiController
    {
        private readonly IQueryRepository repository;

        public AppointmentStatusController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        ///     returns an IQueryable of all appointment statuses
        /// </summary>
        [ApiDoc("Gets an IQueryable of appointment status")]
        [Queryable]
        public IQueryable<AppointmentStatus> Get()
        {
            return repository.Query<AppointmentStatus>();
        }
    }
}
