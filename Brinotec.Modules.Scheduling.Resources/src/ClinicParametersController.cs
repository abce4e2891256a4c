/*
 * Returns a clinic's scheduling parameters through a version-checked cache keyed by clinic id and
 * the request's server. The caller sends the version it already holds. The result list is empty
 * when nothing changed or nothing was found, and otherwise holds one item.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Service;
using Brinotec.Modules.Scheduling.Models;
using System;
using System.Collections.Generic;

using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class ClinicParametersController : ApiController
    {
        private readonly IQueryRepository repository;

        private readonly RequestContext context;

        private readonly ILevel2Cache cache;

        public ClinicParametersController(IQueryRepository repository, RequestContext context, ILevel2Cache cache)
        {
            this.repository = repository;
            this.context = context;
            this.cache = cache;
        }

        /// <summary>
        /// Gets a clinic's scheduling parameters from the BMW.BSDX_RESOURCE table
        /// </summary>
        /// <param name="id">HOSPITAL_LOCATION IEN</param>
        [ApiDoc("Gets a clinic's scheduling parameters from the BMW.BSDX_RESOURCE table")]
        [ApiParameterDoc("id", "HOSPITAL_LOCATION IEN")]
        [Route("ClinicParameters/GetParameters/{id}/{version}")]
        public IEnumerable<SchedulingResourceParameters> GetParameters(string id, string version)
        {
            var data = new List<SchedulingResourceParameters>();
            // A cached entry is served without touching the repository.
            var cachedData = cache.Get<SchedulingResourceParameters>(id, context.Server);
            if (cachedData != null)
            {
                // Matching versions mean the caller is up to date, so an empty list is returned;
                // any other version, including null, gets the cached item.
                if (cachedData.Version != version) { data.Add(cachedData); }
                return data;
            }
            var result = repository.Query<SchedulingResourceParameters>().FirstOrDefault(x => x.ClinicParameters.ID == id);
            // A missing clinic yields an empty list and nothing is cached, so the next request
            // queries the repository again.
            if (result == null) return data;
            // Each cache fill stamps a fresh GUID as the version, which callers send back on later
            // requests so that unchanged data is not returned again.
            result.Version = Guid.NewGuid().ToString();
            cache.Add(id, context.Server, result);
            data.Add(result);

            return data;
        }
    }
}
