/*
 * Clears cached configuration when a clinic's setup changes. The resource and configuration
 * parameters cached under the clinic id for the current server are removed, and the clinic's
 * HospitalLocation is evicted from the NHibernate second-level cache. When a resource id is given,
 * that resource's availability parameters are dropped too, so later reads rebuild all of these
 * from current data.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Service;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Models;
using NHibernate;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class ClinicConfigurationChangedEventHandler : IEventHandler<ClinicConfigurationChanged>
    {
        private readonly ILevel2Cache cache;
        private readonly RequestContext context;
        private readonly ISessionFactory sessionFactory;

        public ClinicConfigurationChangedEventHandler(ILevel2Cache cache, RequestContext context, ISessionFactory sessionFactory)
        {
            this.cache = cache;
            this.context = context;
            this.sessionFactory = sessionFactory;
        }

        public void Handle(ClinicConfigurationChanged args)
        {
            cache.Remove<SchedulingResourceParameters>(args.ClinicId, context.Server);
            cache.Remove<SchedulingConfigurationParameters>(args.ClinicId, context.Server);
            sessionFactory.Evict(typeof(HospitalLocation), args.ClinicId);

            // Without a ResourceId only the clinic-level entries are cleared.
            if (!string.IsNullOrEmpty(args.ResourceId))
            {
                cache.Remove<AvailibilityConfigurationParameters>(args.ResourceId, context.Server);
            }
        }
    }
}
