using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Service;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class AccessBlocksController : ApiController
    {
        private readonly ISchedulingService schedulingService;
        private readonly IMemCache cache;

        private readonly RequestContext context;

        public AccessBlocksController(ISchedulingService schedulingService, IMemCache cache, RequestContext context)
        {
            this.schedulingService = schedulingService;
            this.cache = cache;
            this.context = context;
        }


        /// <summary>
        ///     Gets a list of access blocks given a specified date range
        /// </summary>
        /// <param name="id">
        ///     Id is a string IEN value from the Allocations module. This value is used to determine the access blocks for
        ///     things like Resource and Clinic schedules
        /// </param>
        [ApiDoc("Gets a list of access blocks given a specified date range")]
        [Route("AccessBlocks/GetAccessBlock/{id}/{startDate}/{endDate}/{version}")]
        public List<AccessBlockCache> GetAccessBlock(string id, DateTime startDate, DateTime endDate, string version)
        {
            // The key holds the resource id and both dates at day precision, so two requests on
            // the same days share one entry whatever their time of day. The version is not part of
            // the key.
            var key = $"{id}||{startDate.ToString("yyyy-MM-dd")}||{endDate.ToString("yyyy-MM-dd")}";

            // Entries are kept apart per facility, so the same id and dates at another facility
            // never share an entry.
            var ret = cache.Get<AccessBlockCache>(key, context.Facility);

            var retList = new List<AccessBlockCache>();

            // On a miss the blocks are loaded and cached under a fresh version, and that version
            // goes back to the caller to send on later calls.
            if (ret == null)
            {
                var accessBlocks = schedulingService.GetAccessBlocks(id, startDate, endDate);

                var accessBlockCache = new AccessBlockCache()
                {
                    ResourceId = id,
                    Start = startDate,
                    End = endDate,
                    Version = Guid.NewGuid().ToString()
                };

                accessBlockCache.AccessBlocks = accessBlocks;

                // Each read restarts the 14-day sliding window, so an entry that keeps being
                // requested does not expire on that timer.
                cache.AddWithSlidingExpiration(key, context.Facility, accessBlockCache, TimeSpan.FromDays(14));

                retList.Add(accessBlockCache);

                return retList;
            }

            // A caller holding another version gets the cached entry with a fresh load in place of
            // its blocks. The entry in the cache keeps its version.
            if (ret.Version != version)
            {
                var accessBlocks = schedulingService.GetAccessBlocks(id, startDate, endDate);

                ret.AccessBlocks = accessBlocks;

                retList.Add(ret);

                return retList;
            }

            // When the caller's version matches, the list comes back empty, which tells the caller
            // its copy is current.
            return retList;
        }
    }
}
