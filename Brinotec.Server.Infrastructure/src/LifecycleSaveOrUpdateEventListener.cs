/*
 * An NHibernate save-or-update listener that calls OnSaveOrUpdate on entities implementing
 * ILifecycle before the default save-or-update processing. Any changes the hook makes to the
 * entity are therefore present when that processing runs.
 */
using System.Linq;
using NHibernate.Event;
using NHibernate.Event.Default;

namespace Brinotec.Infrastructure
{
    public class LifeCycleSaveOrUpdateEventListener : DefaultSaveOrUpdateEventListener
    {
        public override void OnSaveOrUpdate(SaveOrUpdateEvent @event)
        {
            if (IsLifeCycleEntity(@event.Entity))
            {
                var instance = @event.Entity as ILifecycle;
                if (instance != null)
                {
                    instance.OnSaveOrUpdate();
                }
            }
            // The default handling runs for every entity, lifecycle or not.
            base.OnSaveOrUpdate(@event);
        }

        private static bool IsLifeCycleEntity(object entity)
        {
            return entity.GetType().GetInterfaces().Any(x => x == typeof(ILifecycle));
        }
    }
}
