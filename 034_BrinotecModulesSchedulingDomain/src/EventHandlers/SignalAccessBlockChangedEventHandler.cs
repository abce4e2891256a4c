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
    /// Clears the cached access blocks for one resource and week, then tells connected clients that
    /// week changed.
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
            var key = args.ResourceId + "||" +
                     args.WeekStartDateTime.ToString("yyyy-MM-dd") + "||" +
                     args.WeekEndDateTime.ToString("yyyy-MM-dd");
            // The cache is cleared before clients are notified so that a client reloading on the
            // signal does not read the old entry.
            cache.Remove<AccessBlockCache>(key, context.Facility);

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
