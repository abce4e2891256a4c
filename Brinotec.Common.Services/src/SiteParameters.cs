/*
 * Supplies per-facility mandatory field settings for a named file, along with the system lock and
 * logout times. Settings lookups are cached by file name in a dictionary that each instance owns.
 * The facility comes from the injected request context.
 */
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Common.Services
{
    public class SiteParameters : ISiteParameters
    {
        private readonly Dictionary<string, MandatoryFieldsSite> cache;
        private const long DefaultLockTime = 600;
        private const long DefaultLogoutTime = 14400;

        private readonly RequestContext requestContext;
        private readonly IQueryRepository queryRepository;

        public SiteParameters(RequestContext requestContext, IQueryRepository queryRepository)
        {
            this.queryRepository = queryRepository;
            this.requestContext = requestContext;

            cache = new Dictionary<string, MandatoryFieldsSite>();
        }

        public MandatoryFieldsSite GetSiteParameters(string file)
        {
            // The cache key leaves out the facility, so an instance serves a single request
            // context. A null found earlier is returned again without a new query.
            if (cache.ContainsKey(file)) return cache[file];

            var data = queryRepository.Query<MandatoryFieldsSite>().FirstOrDefault(x => x.Facility.Equals(requestContext.Facility) && x.SiteRequiredFileName.Equals(file));
            cache.Add(file, data);
            return data;
        }

        public long GetSystemLockTime()
        {
            // Reads system parameters record 1, and falls back to the 600 default when that record
            // is absent.
            var systemParameters = queryRepository.GetById<SystemParameters>(1L);
            if (systemParameters == null)
            {
                return DefaultLockTime;
            }
            return systemParameters.LockOutTime;
        }

        public long GetSystemLogoutTime()
        {
            return DefaultLogoutTime;
        }
    }
}
