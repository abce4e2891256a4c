using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Signals;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Service;
using Brinotec.Infrastructure.Signal;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    /// <summary>
    /// Clears the cached access blocks of the resource from the changed week on, then tells connected
    /// clients that week changed.
    /// </summary>
    public class SignalAccessBlockChangedEventHandler : IEventHandler<SignalAccessBlockChanged>
    {
        private readonly ISignalNotifier notifier;
        private readonly IMemCache cache;
        private readonly RequestContext context;

        public SignalAccessBlockChangedEventHandler(ISignalNotifier notifier, IMemCache cache, RequestContext context)
        {
            this.notifier = notifier;
            this.cache = cache;
            this.context = context;
        }

        public void Handle(SignalAccessBlockChanged args)
        {
            //clear cache
            // Later weeks repeat the blocks of the last week that has its own, so every cached range
            // of the resource that ends on or after the changed week is cleared. The cache is cleared
            // before clients are notified so that a client reloading on the signal does not read the
            // old entry.
            cache.RemoveAll<AccessBlockCache>(context.Facility, x => x.ResourceId == args.ResourceId && x.End >= args.WeekStartDateTime.Date);

            var accessBlockSignal = new AccessBlockSignal
                                        {
                                            ResourceId = args.ResourceId,
                                            WeekStartDateTime = args.WeekStartDateTime,
                                            WeekEndDateTime = args.WeekEndDateTime,
                                        };
            notifier.Notfiy(signalRHubName: "AccessBlockHub", signalObject: accessBlockSignal);
        }
    }
}
