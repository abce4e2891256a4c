/*
 * Responds to an access type change by evicting that access type from the NHibernate session
 * factory's second-level cache, so later sessions reload it from the database.
 */
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Models;
using NHibernate;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class AccessTypeChangedEventHandler : IEventHandler<AccessTypeChanged>
    {
        private readonly ISessionFactory sessionFactory;
        public AccessTypeChangedEventHandler(ISessionFactory sessionFactory)
        {
            this.sessionFactory = sessionFactory;
        }
        public void Handle(AccessTypeChanged args)
        {
            // Eviction is keyed by type and id, so only this one entry is dropped.
            sessionFactory.Evict(typeof(AccessType), args.AccessTypeId);    
        }
    }
}
