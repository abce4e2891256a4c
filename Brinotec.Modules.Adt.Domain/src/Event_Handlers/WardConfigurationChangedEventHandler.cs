/*
 * On a WardConfigurationChanged event, evicts the ward with that id from the session factory's
 * NHibernate second-level cache. It then sends a WardConfigurationSignal with the ward id to the
 * "WardConfigurationHub" hub.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Signal;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Shared.Signals;
using NHibernate;
using NHibernate.Linq;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class WardConfigurationChangedEventHandler : IEventHandler<WardConfigurationChanged>
    {
        private readonly RequestContext context;
        private readonly ISessionFactory sessionFactory;
        private readonly ISignalNotifier notifier;

        public WardConfigurationChangedEventHandler(RequestContext context, ISessionFactory sessionFactory, ISignalNotifier notifier)
        {
            this.context = context;
            this.sessionFactory = sessionFactory;
            this.notifier = notifier;
        }

        public void Handle(WardConfigurationChanged args)
        {
            // Eviction comes before the signal, so a reload prompted by the signal misses the
            // cache and reads the changed ward rather than the old cached copy.
            sessionFactory.Evict(typeof(Ward), args.WardId);
            var signal = new WardConfigurationSignal
            {
                WardLocationId = args.WardId
            };

            this.notifier.Notfiy("WardConfigurationHub", signal);

        }
    }

}
