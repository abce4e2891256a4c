/*
 * Looks up one scheduling resource by its hospital location id.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Models;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class ClinicResourceController : ApiController
    {
        private readonly IQueryRepository repository;

        public ClinicResourceController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Gets a clinic by id from the BMW.BSDX_RESOURCE table.
        /// </summary>
        /// <param name="id">HOSPITAL_LOCATION IEN</param>
        [ApiDoc("Gets a clinic by id from the BMW.BSDX_RESOURCE table")]
        [ApiParameterDoc("id" ,"HOSPITAL_LOCATION IEN")]
        public SchedulingResource Get(string id)
        {
            // SingleOrDefault throws when more than one resource shares the location id. When none
            // matches, an empty SchedulingResource is returned instead of null, so callers always
            // get an object.
            return repository.Query<SchedulingResource>().SingleOrDefault(x => x.HospitalLocation.ID == id) ?? new SchedulingResource();
        }
    }
}
