/*
 * Filters NHibernate post-update events by checking whether the updated entity's runtime type
 * lists ILifecycle among its interfaces, then casts and invokes the hook; the async entry point
 * reuses the synchronous path.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NHibernate.Event;

namespace Brinotec.Infrastructure
{
    /// <summary>
    /// Calls OnPostUpdate after NHibernate has written an ILifecycle entity. There is no default
    /// handling to chain to.
    /// </summary>
    public class PostUpdateListener : IPostUpdateEventListener
    {
        public void OnPostUpdate(PostUpdateEvent @event)
        {
            if (IsLifeCycleEntity(@event.Entity))
            {
                var instance = @event.Entity as ILifecycle;
                if (instance != null)
                {
                    instance.OnPostUpdate();
                }
            }
        }

        public Task OnPostUpdateAsync(PostUpdateEvent @event, CancellationToken cancellationToken)
        {
            // The hook runs to completion on the calling thread before the completed task is
            // returned; the cancellation token is not consulted.
            OnPostUpdate(@event);
            return Task.CompletedTask;
        }

        private static bool IsLifeCycleEntity(object entity)
        {
            // GetInterfaces includes interfaces inherited from base types.
            return entity.GetType().GetInterfaces().Any(x => x == typeof(ILifecycle));
        }
    }
}
