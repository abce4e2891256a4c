/*
 * Keeps objects in memory under string keys, each with its own lifetime, and exposes them through
 * IMemoryCache. Every access to the dictionary goes through syncRoot. A one-minute timer sweeps
 * out expired entries; it is started by Add and stopped once Remove or the sweep empties the
 * dictionary, with state recording which of the two it is in. Expired entries already read as
 * absent through Get before the sweep removes them.
 */
namespace Brinotec.Client.Infrastructure.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading;

    using NLog;

    [Export(typeof(IMemoryCache))]
    public class MemoryCache : IMemoryCache
    {
        private readonly Timer timer;
        private readonly TimeSpan period = TimeSpan.FromMinutes(1);
        private readonly TimeSpan startTimeSpan = TimeSpan.Zero;
        private readonly TimeSpan stopTimeSpan = TimeSpan.FromMilliseconds(-1);
        private TimerState state = TimerState.Stopped;
        private readonly IDictionary<string, CacheItem> cacheItems = new Dictionary<string, CacheItem>();
        private readonly object syncRoot = new object();
        private readonly Logger log;

        public MemoryCache()
        {
            this.log = LogManager.GetCurrentClassLogger();

            // The due time of -1 ms creates the timer unstarted. The cache itself is passed as the
            // callback state so that the static CleanUpItems can reach it.
            this.timer = new Timer(MemoryCache.CleanUpItems, this, this.stopTimeSpan, this.period);
        }

        private IDictionary<string, CacheItem> CacheItems
        {
            get { return this.cacheItems; }
        }

        private CacheItem this[string key]
        {
            get
            {
                lock (this.syncRoot)
                {
                    // An expired entry is returned as null here even though it stays in the
                    // dictionary until the next sweep.
                    return this.CacheItems.ContainsKey(key) && this.CacheItems[key].IsValid() ? this.CacheItems[key] : null;
                }
            }
        }

        private void Add(string key, CacheItem item)
        {
            lock (this.syncRoot)
            {
                // Replacing a key stores a new CacheItem, so its lifetime restarts from now.
                if (this.cacheItems.ContainsKey(key))
                {
                    this.cacheItems.Remove(key);
                }
                this.cacheItems.Add(key, item);

                this.StartTimer();
            }
        }

        public void Add(string key, object value, TimeSpan? validDuration = default(TimeSpan?))
        {
            // Without a duration, TimeSpan.MaxValue is used, and IsValid then stays true, so the
            // item never expires.
            if (validDuration == null || validDuration == default(TimeSpan?))
            {
                validDuration = TimeSpan.MaxValue;
            }

            var item = new CacheItem(value, validDuration.Value);
            this.Add(key, item);
        }

        public bool Contains(string key)
        {
            lock (this.syncRoot)
            {
                // This checks presence only, so it returns true for an expired entry that has not
                // yet been swept.
                return this.cacheItems.ContainsKey(key);
            }
        }

        public T Get<T>(string key) where T : class
        {
            var item = this[key];
            return item == null ? null : item.GetData<T>();
        }

        public object Get(string key)
        {
            var item = this[key];
            return item == null ? null : item.GetData();            
        }

        public bool Remove(string key)
        {
            lock (this.syncRoot)
            {
                var result = this.cacheItems.Remove(key);
                if (this.cacheItems.Count == 0)
                {
                    this.StopTimer();
                }
                return result;
            }
        }

        private void StartTimer()
        {
            // StartTimer and StopTimer are called only while syncRoot is held, so state and the
            // timer stay in step.
            if (this.state == TimerState.Stopped)
            {
                // A due time of zero runs a sweep at once, then the timer repeats every period.
                this.timer.Change(this.startTimeSpan, this.period);
                this.state = TimerState.Started;
            }
        }

        private void StopTimer()
        {
            if (this.state == TimerState.Started)
            {
                // Changing the due time back to -1 ms stops further callbacks.
                this.timer.Change(this.stopTimeSpan, this.period);
                this.state = TimerState.Stopped;
            }
        }

        private enum TimerState
        {
            Stopped,
            Started
        }

        /// <summary>
        /// Runs on a thread-pool thread and takes the same lock as the other methods.
        /// </summary>
        private static void CleanUpItems(object state)
        {
            var theCache = state as MemoryCache;
            if (theCache != null)
            {
                lock (theCache.syncRoot)
                {
                    // ToList copies the expired entries first, so the dictionary is not modified
                    // while it is being enumerated.
                    foreach (var item in theCache.CacheItems.Where(i => !i.Value.IsValid()).ToList())
                    {
                        theCache.CacheItems.Remove(item.Key);
                    }
                    if (theCache.CacheItems.Count == 0)
                    {
                        theCache.StopTimer();
                    }
                }
            }
        }

        internal class CacheItem
        {
            private readonly TimeSpan validDuration;
            private readonly DateTime creationDate = DateTime.Now;

            public CacheItem(object data, TimeSpan validDuration)
            {
                this.validDuration = validDuration;
                this.Data = data;
            }

            /// <summary>
            /// The getter is private, so data is read only through GetData, and GetData&lt;T&gt;
            /// returns null when the stored object is not a T.
            /// </summary>
            public object Data { private get; set; }

            public T GetData<T>() where T : class
            {
                return this.Data as T;
            }

            public object GetData()
            {
                return this.Data; 
            }

            public bool IsValid()
            {
                // The comparison is strict: an item created at time t and valid for 5 minutes is
                // still valid at t+4:59 but invalid at t+5:00.
                return DateTime.Now - this.creationDate < this.validDuration;
            }
        }
    }
}
