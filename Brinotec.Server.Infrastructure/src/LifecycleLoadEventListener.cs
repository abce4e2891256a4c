/*
 * An NHibernate post-load listener: when a loaded entity implements ILifecycle, it calls the
 * entity's OnLoad before the default post-load handling runs.
 */
using System.Linq;
using NHibernate.Event;
using NHibernate.Event.Default;

namespace Brinotec.Infrastructure
{
    public class LifeCycleLoadEventListener : DefaultPostLoadEventListener
    {
        public override void OnPostLoad(PostLoadEvent @event)
        {
            if (IsLifeCycleEntity(@event.Entity))
            {
                var instance = @event.Entity as ILifecycle;
                if (instance != null)
                {
                    instance.OnLoad();
                }
            }
            base.OnPostLoad(@event);
        }

        private static bool IsLifeCycleEntity(object entity)
        {
            // GetInterfaces includes interfaces inherited from base types, so subclasses of an
            // ILifecycle class also qualify.
            return entity.GetType().GetInterfaces().Any(x => x == typeof(ILifecycle));
        }
    }
}
