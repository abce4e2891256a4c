/*
 * Returns the scheduling configuration parameters for one division, found by matching the id
 * against the division's institution id. The id is validated before the query runs, and the first
 * matching row, or null, is returned.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Service;
using Brinotec.Modules.Scheduling.Models;
using System;
using System.Linq;
using System.Web.Http;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class GarralinSchedulingParametersController : ApiController
    {
        private readonly RequestContext context;

        private readonly ILevel2Cache cache;

        private readonly IQueryRepository repository;

        public GarralinSchedulingParametersController(RequestContext context, ILevel2Cache cache, IQueryRepository repository)
        {
            this.context = context;
            this.cache = cache;
            this.repository = repository;
        }

        /// <summary>
        /// Gets scheduling configuration parameters by id from
        /// the BMW.GARRALIN_SCHEDULING_PARAMETERS table
        /// </summary>
        /// <param name="id">Divion IEN</param>
        [ApiDoc("Gets scheduling configuration parameters by id from the BMW.GARRALIN_SCHEDULING_PARAMETERS table")]
        [ApiParameterDoc("id", "Divion IEN")]
        public GarralinSchedulingParameters Get(string id)
        {
            // A missing or blank id throws ArgumentNullException, and text that long.TryParse
            // rejects throws ArgumentException.
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentNullException();

            long institution;
            if (!long.TryParse(id, out institution))
                throw new ArgumentException();

            // The id is converted again, this time to a 32-bit integer, inside the predicate for
            // comparison with the institution id. FirstOrDefault gives null when no division
            // matches.
            return repository.Query<GarralinSchedulingParameters>().FirstOrDefault(x => x.Division.Institution.ID == Convert.ToInt32(id));
        }
    }
}
