/*
 * Tracks availability slots for each resource over a date range and pushes them to a single
 * observer. TrackAvailability first looks for an in-memory entry whose range covers the request,
 * then for a persisted entry with the exact same range. Unless the in-memory lookup hits, it
 * queries the server with any known version, converts the returned access blocks to slots, caches
 * them in memory and in persistent storage, and pushes them. A ten-minute timer starts with
 * tracking and stops once no resources remain; it prunes in-memory entries that are no longer
 * valid and lie outside the resource's latest request. The three dictionaries are shared under
 * lock(this) with the timer callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive;
using System.Threading;
using FluentDateTime;
using Microsoft.AspNet.SignalR.Client;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.Scheduling.ExtensionMethods;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Signals;
using NLog;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.Services
{


    [Export(typeof (IAvailabilityProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class AvailabilityProvider : IAvailabilityProvider, IObservable<IList<Slot>>, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Interval of the cleanup timer.
        /// </summary>
        private readonly TimeSpan period = FluentDateTime.NumberExtensions.Minutes(10);
        private readonly TimeSpan startTimeSpan = TimeSpan.Zero;
        /// <summary>
        /// Minus one millisecond is the infinite due time for System.Threading.Timer, so passing it
        /// leaves the timer disabled.
        /// </summary>
        private readonly TimeSpan stopTimeSpan = TimeSpan.FromMilliseconds(-1);
        /// <summary>
        /// Every request made for each resource id. The cleanup pass walks these lists and prunes
        /// stale entries from them.
        /// </summary>
        private readonly Dictionary<string, IList<AvailabilityData>> cachedSubscriptions;
        /// <summary>
        /// The latest request for each resource id. Cleanup spares any entry whose range lies
        /// within it.
        /// </summary>
        private readonly Dictionary<string, AvailabilityData> activeSubscriptions;
        /// <summary>
        /// In-memory slots keyed by the request object that fetched them.
        /// </summary>
        private readonly Dictionary<AvailabilityData, IList<Slot>> cache;
        private readonly Timer timer;
        /// <summary>
        /// Records whether the timer runs, so StartTimer and StopTimer call Change only on a
        /// transition.
        /// </summary>
        private TimerState state;
        private readonly Logger logger;
        /// <summary>
        /// The single current observer; it is set by Subscribe and cleared by the Unsubscriber.
        /// </summary>
        private IObserver<IList<Slot>> observer;
        private SchedulerStateViewModel stateviewModel;

        [Import]
        public SchedulerStateViewModel StateViewModel
        {
            get { return stateviewModel; }
            set
            {
                // Initializes the imported view model before storing it, because the Holidays it
                // supplies feed every slot conversion.
                value.Initialize();
                stateviewModel = value;
            }
        }

        [Import]
        public IDataQueryService DataQueryService { get; set; }

        [Import]
        public CacheManager CacheManager { get; set; }

        [Import]
        public ISignalService SignalService { get; set; }


        public AvailabilityProvider()
        {
            cachedSubscriptions = new Dictionary<string, IList<AvailabilityData>>();
            activeSubscriptions = new Dictionary<string, AvailabilityData>();
            cache = new Dictionary<AvailabilityData, IList<Slot>>();
            // Created disabled. The provider itself is passed as state because the callback is
            // static and reaches the dictionaries through it.
            timer = new Timer(CleanUpItems, this, stopTimeSpan, period);
            logger = LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// With refresh set to true, both cache lookups are skipped and the server answer is the
        /// only push. Otherwise a cached push may come first and the server result follows it.
        /// </summary>
        public void TrackAvailability(string resourceId, DateTime start, DateTime end,
                                      Telerik.Windows.Controls.IResource resource, bool refresh)
        {
            // Uses the same lock as CleanUpItems and CacheAccessBlocks. The lock is reentrant, so
            // the nested CacheAccessBlocks call on this thread does not block.
            lock (this)
            {
                var availabilityData = new AvailabilityData
                                           {ResourceId = resourceId, Start = start, End = end, Resource = resource};
                // Replaces any earlier active request for this resource, which narrows what
                // cleanup protects to this range.
                activeSubscriptions[resourceId] = availabilityData;

                if (!cachedSubscriptions.ContainsKey(resourceId))
                {
                    cachedSubscriptions[resourceId] = new List<AvailabilityData>();
                }

                AvailabilityData key = null;

                if (!refresh)
                {
                    // An in-memory hit ends the request with no server call. Only a cached entry
                    // whose range covers the requested range counts as a hit.
                    if (IsSubscribtionInMemory(availabilityData, out key))
                    {
                        // cache contains availability for this week's request, use it instead of fetching from server
                        var acBlocks = cache[key];
                        observer.OnNext(acBlocks);
                        StartTimer();
                        return;
                    }

                    // A persisted hit needs an exact range match. It pushes the stored slots at
                    // once but does not return, so the server is still queried with the stored
                    // version as the last argument.
                    if (IsSubscriptionCached(availabilityData, out key))
                    {
                        var acBlocks = cache[key];
                        observer.OnNext(acBlocks);
                    }
                }

                // Each call appends, so repeated tracking of one resource grows this list until
                // cleanup prunes it.
                cachedSubscriptions[resourceId].Add(availabilityData);
                // cache is populated, use cached version to reconcile availability
                var dataQuerySubscription = DataQueryService.GetDataItems<AccessBlockCache>("AccessBlocks",
                                                                                            new[]
                                                                                                {
                                                                                                    "GetAccessBlock",
                                                                                                    resourceId,
                                                                                                    start.ToString(
                                                                                                        "yyyy-MM-dd"),
                                                                                                    end.ToString(
                                                                                                        "yyyy-MM-dd"),
                                                                                                    key != null && key.Version != null ? key.Version : Guid.NewGuid().ToString(),
                                                                                                });
                // Collects every item the query yields. The completion handler uses only the first
                // one.
                var accessBlockCacheList = new List<AccessBlockCache>();

                // These callbacks run when the query completes, outside the lock held here. An
                // error is only logged, so whatever cached push was made stands.
                dataQuerySubscription.Subscribe(x => accessBlockCacheList.Add(x), e => logger.Error(e), () =>
                    {
                        if (accessBlockCacheList.Any())
                        {
                            var item = accessBlockCacheList.First();
                            // An empty block list caches and pushes nothing, leaving any earlier
                            // push unchanged.
                            if (item.AccessBlocks.Any())
                            {
                                availabilityData.Version = item.Version;
                                var blocks = ConvertAccessBlockToSlot(item.AccessBlocks, availabilityData);
                                CacheAccessBlocks(blocks, availabilityData);
                                var invalidBlocks = new Dictionary<string, IEnumerable<AccessBlock>>();
                                // Persists a single version-to-blocks pair, because
                                // IsSubscriptionCached reads the first entry's key as the version
                                // and its value as the blocks.
                                invalidBlocks.Add(item.Version, item.AccessBlocks);
                                TryAddToIsolatedStorage(invalidBlocks, availabilityData);
                                // Reads the field once, so a Dispose between the null check and
                                // the call cannot null it mid-use.
                                var currentObserver = observer;
                                if (currentObserver != null)
                                {
                                    currentObserver.OnNext(blocks);
                                }
                            }
                        }
                    });
                StartTimer();
            }
        }

        private void TryAddToIsolatedStorage(
            Dictionary<string, IEnumerable<AccessBlock>> list,
            AvailabilityData availabilityData)
        {
            // Persists only ranges that start no earlier than this week's start and end at most 14
            // days after this week's Saturday. For example, a request ending 20 days after that
            // Saturday stays in memory only.
            if (availabilityData.Start >= DateTime.Today.StartOfWeek())
            {
                if (availabilityData.End <= DateTime.Today.EndOfWeek(DayOfWeek.Saturday).AddDays(14))
                {
                    // This concatenation of id and DateTime strings must match the key
                    // IsSubscriptionCached builds, or persisted entries are never found again.
                    var availabilityKey = availabilityData.ResourceId + availabilityData.Start + availabilityData.End;
                    CacheManager.PersistantCache.Add(availabilityKey, list);
                    TryRemoveOldDataFromIsolatedStorage(availabilityData.ResourceId);
                }
            }
        }

        /// <summary>
        /// Removes the entry for the whole week starting 14 days before this week's start. Only a
        /// key built from exactly that start and Saturday end matches, so entries persisted with
        /// other ranges stay.
        /// </summary>
        private void TryRemoveOldDataFromIsolatedStorage(string resourceId)
        {
            var start = DateTime.Today.StartOfWeek().AddDays(-14);
            var end = start.EndOfWeek(DayOfWeek.Saturday);
            var key = resourceId + start + end;
            if (CacheManager.PersistantCache.Contains(key))
            {
                CacheManager.PersistantCache.Remove(key);
            }
        }

        public List<Slot> ConvertAccessBlockToSlot(List<AccessBlock> block, AvailabilityData sub)
        {
            var slots = new List<Slot>();
            // An empty block list returns an empty list without consulting the slot utility.
            if (block.Count > 0)
            {
                List<HolidaySlot> holidaySlots;
                slots.AddRange(ResourceSlotUtility.GetAvailabilitySlots(
                    block,
                    sub.Start,
                    sub.End,
                    sub.Resource,
                    StateViewModel.Holidays,
                    out holidaySlots));
                // Holiday slots are appended after the availability slots for the same range.
                slots.AddRange(holidaySlots);
                return slots;
            }
            return slots;
        }

        public void StopTracking(AvailabilityData sub)
        {
            lock (this)
            {
                // Drops all request history for the resource, but only the in-memory entry keyed
                // by this request object.
                activeSubscriptions.Remove(sub.ResourceId);
                cachedSubscriptions.Remove(sub.ResourceId);
                cache.Remove(sub);
            }

            // Checked after the lock is released. The timer stops once no resource has any request
            // history left.
            if (cachedSubscriptions.Count == 0)
            {
                StopTimer();
            }
        }

        private bool IsSubscriptionCached(AvailabilityData availabilityData, out AvailabilityData key)
        {
            key = null;
            Dictionary<string, IEnumerable<AccessBlock>> cacheObject =
                CacheManager.PersistantCache.Get
                    <Dictionary<string, IEnumerable<AccessBlock>>>(
                        availabilityData.ResourceId + availabilityData.Start + availabilityData.End);

            // Uses only the first version-to-blocks pair of the persisted dictionary.
            if (cacheObject != null && cacheObject.Count() > 0)
            {
                List<Slot> blocks =
                    ConvertAccessBlockToSlot(
                        cacheObject.First().Value.ToList(), availabilityData);
                // A persisted entry whose blocks convert to no slots counts as a miss and leaves
                // the request without a version.
                if (blocks.Count() > 0)
                {
                    // A hit also fills the in-memory cache for this request and sets its Version.
                    // Later lookups can then reuse it, and the server query carries this version.
                    CacheAccessBlocks(blocks, availabilityData);
                    availabilityData.Version = cacheObject.First().Key;
                    key = availabilityData;
                    return true;
                }
            }

            return false;
        }

        private bool IsSubscribtionInMemory(AvailabilityData availabilityData, out AvailabilityData key)
        {
            key = null;
            // Returns the first covering entry in dictionary enumeration order. For example, a
            // cached Monday to Sunday range covers a Tuesday to Thursday request, but a request
            // starting the Sunday before misses.
            foreach (var kv in cache.Where(kv => kv.Key.ResourceId == availabilityData.ResourceId))
            {
                if (kv.Key.Start <= availabilityData.Start && kv.Key.End >= availabilityData.End)
                {
                    key = kv.Key;
                    // Found key cached within memory, use this for speed
                    return true;
                }
            }
            return false;
        }

        private void CacheAccessBlocks(IEnumerable<Slot> list, AvailabilityData sub)
        {
            lock (this)
            {
                // The existing list object is reused. A list the observer received earlier for
                // this key therefore changes with the new contents.
                if (!cache.ContainsKey(sub))
                {
                    cache[sub] = new List<Slot>();
                }

                var accessBlockCaches = cache[sub];
                accessBlockCaches.Clear();
                foreach (Slot item in list)
                {
                    accessBlockCaches.Add(item);
                }
            }
        }

        /// <summary>
        /// True only when the range lies wholly inside the resource's latest request. A resource
        /// with no active request is never active.
        /// </summary>
        private bool IsSubscriptionActive(AvailabilityData availabilityData)
        {
            if (!activeSubscriptions.ContainsKey(availabilityData.ResourceId))
            {
                return false;
            }

            AvailabilityData subscription = activeSubscriptions[availabilityData.ResourceId];
            if (availabilityData.Start >= subscription.Start && availabilityData.End <= subscription.End)
            {
                return true;
            }
            return false;
        }

        private static void CleanUpItems(object context)
        {
            if (context == null)
            {
                // A null state ends the callback quietly; a non-null state of another type throws.
                return; // do nothing on bad timer callbacks
            }

            var provider = context as AvailabilityProvider;
            if (provider == null)
            {
                throw new ArgumentNullException("context");
            }

            // Holds the provider's lock so the pass cannot interleave with TrackAvailability or
            // StopTracking.
            lock (provider)
            {
                foreach (KeyValuePair<string, IList<AvailabilityData>> kv in provider.cachedSubscriptions)
                {
                    // get those that are NOT the current subscription and are NOT valid anymore and clear cache
                    foreach (AvailabilityData sub in kv.Value.Where(x => !x.IsValid())
                        .Where(exp => !provider.IsSubscriptionActive(exp))
                        .ToList())
                    {
                        provider.ClearSubscription(sub);
                    }
                }
            }
        }

        private void ClearSubscription(AvailabilityData sub)
        {
            // A request is dropped from the history only when it owns an in-memory entry. Requests
            // that never cached slots stay in the list.
            if (cache.ContainsKey(sub))
            {
                // remove item from list collection since it is no longer being tracked
                cachedSubscriptions[sub.ResourceId].Remove(sub);
            }
            // clear cache
            ClearCachedAccessBlocks(sub);
        }

        private void ClearCachedAccessBlocks(AvailabilityData sub)
        {
            if (cache.ContainsKey(sub))
            {
                cache.Remove(sub);
            }
        }


        /// <summary>
        /// Only one observer is held; a second Subscribe replaces the first. The cached answers
        /// TrackAvailability sends at once assume an observer is set; a server answer that
        /// arrives after the subscription is disposed is dropped.
        /// </summary>
        public IDisposable Subscribe(IObserver<IList<Slot>> obs)
        {
            observer = obs;
            // Dispose clears whatever observer is current at that time, including one set by a
            // later Subscribe.
            return new Unsubscriber(this);
        }

        private void StartTimer()
        {
            if (state == TimerState.Stopped)
            {
                // A zero due time makes the first cleanup pass run at once, then every period.
                timer.Change(startTimeSpan, period);
                state = TimerState.Started;
            }
        }

        private void StopTimer()
        {
            if (state == TimerState.Started)
            {
                // Passing the infinite due time disables the timer again without disposing it.
                timer.Change(stopTimeSpan, period);
                state = TimerState.Stopped;
            }
        }

        private class Unsubscriber : IDisposable
        {
            private readonly AvailabilityProvider provider;

            public Unsubscriber(AvailabilityProvider sv)
            {
                provider = sv;
            }

            public void Dispose()
            {
                provider.observer = null;
            }
        }

        /// <summary>
        /// Runs once all imports are set, so SignalService is available. It registers the handler
        /// for "say" messages carrying an AccessBlockSignal on the AccessBlockHub proxy.
        /// </summary>
        public void OnImportsSatisfied()
        {
            SignalService.GetProxy("AccessBlockHub")
                         .On<AccessBlockSignal>(
                             "say",
                             OnAccessBlockSignal);
        }

        private void LogError(Exception e)
        {
            logger.Error(e);
        }
    }
}
