/*
 * Returns a resource's availability configuration parameters. It reads a cache keyed by the id and
 * the request context's Server first, and asks the scheduling service only on a miss.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Service;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Service;
using Brinotec.Modules.Scheduling.Services;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class AvailibilityConfigurationParameterController : ApiController
    {
        private readonly RequestContext context;
        private readonly ILevel2Cache cache;
        private readonly ISchedulingService schedulingService;

        public AvailibilityConfigurationParameterController(RequestContext context,
            ILevel2Cache cache,
            ISchedulingService schedulingService)
        {
            this.context = context;
            this.cache = cache;
            this.schedulingService = schedulingService;
        }

        /// <summary>
        ///     Gets availability configuration parameters by id from the BMW.BSDX_RESOURCE table
        /// </summary>
        /// <param name="id">
        ///     BSDX_RESOURCE IEN
        /// </param>
        [ApiDoc("Gets availability configuration parameters by id from the BMW.BSDX_RESOURCE table")]
        [ApiParameterDoc("id", "BSDX_RESOURCE IEN")]
        public AvailibilityConfigurationParameters Get(string id)
        {
            // Entries are partitioned by context.Server, so the same id on different servers is
            // cached and loaded separately.
            var ret = cache.Get<AvailibilityConfigurationParameters>(id, context.Server);

            if (ret == null)
            {
                // On a miss, the service result is stored without an expiry argument, so later
                // requests for this id on the same server are answered from the cache.
                ret = schedulingService.GetAvailibilityConfigurationParameters(id);

                cache.Add(id, context.Server, ret);
            }

            return ret;
        }
    }
}
