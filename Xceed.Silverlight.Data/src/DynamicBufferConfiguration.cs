/*
 * Adapts a buffer's capacity and prefetch sizes to the load measured from the request history that
 * BufferInfo keeps. Initialize must run first, because it sets the history length and size ranges
 * and attaches the Storage object that every other override reads and writes through
 * bufferInfo.State. GetBufferCapacity derives a consumption rate and a response time from recent
 * requests, sizes the capacity from them, and records the active prefetch size that
 * GetActivePreFetchSize later boosts. Until a positive consumption rate has been seen, the
 * capacity only grows; after that it may shrink, but only after a long streak of low targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
    /// <summary>
    /// Provides an algorithm to adapt the buffer capacity depending on the service load.
    /// </summary>
    public sealed class DynamicBufferConfiguration : BufferConfiguration
    {
        /// <summary>
        /// Per-buffer state, created by Initialize and held in bufferInfo.State, so measured values
        /// live with each buffer and not on this configuration instance.
        /// </summary>
        private class Storage
        {
            /// <summary>
            /// Last positive consumption rate in items per second, reused when the recent window
            /// yields none.
            /// </summary>
            internal double? ConsumptionRate;
            /// <summary>
            /// Last positive average response time, used as the same kind of fallback for response
            /// times.
            /// </summary>
            internal TimeSpan? ResponseTime;

            /// <summary>
            /// Written by GetBufferCapacity and read by GetActivePreFetchSize; zero until the first
            /// capacity computation.
            /// </summary>
            internal int ActivePreFetchSize;
            /// <summary>
            /// High-water mark of passive fetch sizes: it never decreases and acts as a floor for
            /// the returned capacity.
            /// </summary>
            internal int MaximumFetchSize;

            /// <summary>
            /// Number of consecutive GetBufferCapacity calls whose target was well below both the
            /// current capacity and the number of items held.
            /// </summary>
            internal int ShrinkCount;
        }

        /// <summary>
        /// Number of requests BufferInfo is asked to retain; every rate and average below is drawn
        /// from that history.
        /// </summary>
        private const int HistoryLength = 50;

        private const int MinimumBufferCapacity = 10;
        private const int MaximumBufferCapacity = 5000;

        private const int MinimumActivePreFetchSize = 5;
        private const int MaximumActivePreFetchSize = 1000;

        private const int MinimumPassivePreFetchSize = 0;
        private const int MaximumPassivePreFetchSize = 250;

        /// <summary>
        /// Boost for the active prefetch size when there is spare room, and the margin added to the
        /// load-balancing capacity.
        /// </summary>
        private const double ActivePreFetchSizeBoostRatio = 1.25;

        /// <summary>
        /// A target within this fraction of the current capacity gives no reason to shrink.
        /// </summary>
        private const double ShrinkThresholdRatio = 0.2;
        private const double ShrinkRatio = 0.2;
        /// <summary>
        /// Once the streak counter reaches this value, the next qualifying call shrinks, so
        /// shrinking happens on the 21st such call in a row.
        /// </summary>
        private const int ShrinkCountToReleaseItems = 20;

        /// <summary>
        /// Serves both as the look-back window for measuring consumption and as the number of
        /// seconds of consumption the capacity should cover.
        /// </summary>
        private static readonly TimeSpan SpareTime = TimeSpan.FromSeconds(5);

        private int m_minimumBufferCapacity = MinimumBufferCapacity;
        private int m_maximumBufferCapacity = MaximumBufferCapacity;

        private int m_minimumActivePreFetchSize = MinimumActivePreFetchSize;
        private int m_maximumActivePreFetchSize = MaximumActivePreFetchSize;

        private int m_minimumPassivePreFetchSize = MinimumPassivePreFetchSize;
        private int m_maximumPassivePreFetchSize = MaximumPassivePreFetchSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicBufferConfiguration"/> class.
        /// </summary>
        public DynamicBufferConfiguration()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicBufferConfiguration"/> class.
        /// </summary>
        /// 
        /// <param name="minimumBufferCapacity">
        /// The minimum capacity of the buffer.
        /// </param>
        /// <param name="maximumBufferCapacity">
        /// The maximum capacity of the buffer.
        /// </param>    
        public DynamicBufferConfiguration(int minimumBufferCapacity, int maximumBufferCapacity)
            : this()
        {
            // Bounds are stored as given, without checks; any bound a constructor does not set
            // keeps its default from the constants above.
            m_minimumBufferCapacity = minimumBufferCapacity;
            m_maximumBufferCapacity = maximumBufferCapacity;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicBufferConfiguration"/> class.
        /// </summary>
        /// 
        /// <param name="minimumBufferCapacity">
        /// The minimum capacity of the buffer.
        /// </param>
        /// <param name="maximumBufferCapacity">
        /// The maximum capacity of the buffer.
        /// </param>    
        /// <param name="minimumActivePreFetchSize">
        /// The mininum amount of items that will be fetched by active prefetching.
        /// </param>
        /// <param name="maximumActivePreFetchSize">
        /// The maximum amount of items that will be fetched by active prefetching.
        /// </param>
        public DynamicBufferConfiguration(int minimumBufferCapacity, int maximumBufferCapacity, int minimumActivePreFetchSize, int maximumActivePreFetchSize)
            : this(minimumBufferCapacity, maximumBufferCapacity)
        {
            m_minimumActivePreFetchSize = minimumActivePreFetchSize;
            m_maximumActivePreFetchSize = maximumActivePreFetchSize;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicBufferConfiguration"/> class.
        /// </summary>
        /// 
        /// <param name="minimumBufferCapacity">
        /// The minimum capacity of the buffer.
        /// </param>
        /// <param name="maximumBufferCapacity">
        /// The maximum capacity of the buffer.
        /// </param>    
        /// <param name="minimumActivePreFetchSize">
        /// The mininum amount of items that will be fetched by active prefetching.
        /// </param>
        /// <param name="maximumActivePreFetchSize">
        /// The maximum amount of items that will be fetched by active prefetching.
        /// </param>
        /// <param name="minimumPassivePreFetchSize">
        /// The mininum amount of items that will be fetched by passive prefetching.
        /// </param>
        /// <param name="maximumPassivePreFetchSize">
        /// The maximum amount of items that will be fetched by passive prefetching.
        /// </param>
        public DynamicBufferConfiguration(int minimumBufferCapacity, int maximumBufferCapacity, int minimumActivePreFetchSize, int maximumActivePreFetchSize, int minimumPassivePreFetchSize, int maximumPassivePreFetchSize)
            : this(minimumBufferCapacity, maximumBufferCapacity, minimumActivePreFetchSize, maximumActivePreFetchSize)
        {
            m_minimumPassivePreFetchSize = minimumPassivePreFetchSize;
            m_maximumPassivePreFetchSize = maximumPassivePreFetchSize;
        }

        internal override void Initialize(BufferInfo bufferInfo)
        {  
            bufferInfo.SetRequestsHistoryLength(HistoryLength);
            bufferInfo.SetCapacityRange(m_minimumBufferCapacity, m_maximumBufferCapacity);
            bufferInfo.SetActivePreFetchingSizeRange(m_minimumActivePreFetchSize, m_maximumActivePreFetchSize);
            bufferInfo.SetPassivePreFetchingSizeRange(m_minimumPassivePreFetchSize, m_maximumPassivePreFetchSize);
            // Without this Storage, GetStorage returns null and every other override throws on its
            // first field access.
            bufferInfo.State = new Storage();
        }

        internal override int GetActivePreFetchSize(BufferInfo bufferInfo)
        {
            // Example: a stored size of 40 with Capacity 200 and Size 100 leaves 100 spare, which
            // is more than 40, so 40 × 1.25 = 50 is returned. A stored value of zero stays zero.
            int activePreFetchSize = GetStorage(bufferInfo).ActivePreFetchSize;
            
            int spareCapacity = bufferInfo.Capacity - bufferInfo.Size;
            if (spareCapacity > activePreFetchSize)
            {
                activePreFetchSize = (int)Math.Ceiling(activePreFetchSize * ActivePreFetchSizeBoostRatio);
            }

            return activePreFetchSize;
        }

        internal override int GetPassivePreFetchSize(BufferInfo bufferInfo)
        {
            // Returns the largest recent passive fetch, or 0 when the history holds no passive
            // prefetch request.
            return GetMaximumFetchSize(bufferInfo.RequestsHistory);
        }

        internal override int GetBufferCapacity(BufferInfo bufferInfo)
        {
            double consumptionRate = GetConsumptionRate(bufferInfo);
            // This can be true only before any positive rate has been measured, because
            // GetConsumptionRate then falls back to the last positive value; in this mode the
            // sizes come from fetch sizes rather than from throughput.
            bool capacityNeededToCacheEverything = consumptionRate <= 0;

            double spareTime = GetSpareTimeInSeconds();
            int maximumFetchSize = GetMaximumFetchSize(bufferInfo.RequestsHistory);
            // Room for SpareTime seconds of consumption or, with no rate yet, five times the
            // largest passive fetch. For example, 20 items/s gives ceil(100) = 100.
            int capacityBestSpareTime = capacityNeededToCacheEverything
                ? (int)Math.Ceiling(maximumFetchSize * spareTime)
                : (int)Math.Ceiling(consumptionRate * spareTime);

            TimeSpan responseTime = GetResponseTime(bufferInfo);
            // Items consumed while one request is outstanding, plus 25%. With 20 items/s and 0.5 s
            // this is ceil(12.5) = 13; it is zero when the rate is zero.
            int capacityForLoadBalancing = (int)Math.Ceiling(consumptionRate * responseTime.TotalSeconds * ActivePreFetchSizeBoostRatio);

            Storage storage = GetStorage(bufferInfo);
            storage.MaximumFetchSize = Math.Max(storage.MaximumFetchSize, maximumFetchSize);
            // Without a rate, the active prefetch size only grows to cover the largest fetch; with
            // a rate, it follows the load-balancing figure up or down.
            storage.ActivePreFetchSize = capacityNeededToCacheEverything ? Math.Max(storage.ActivePreFetchSize, maximumFetchSize) : capacityForLoadBalancing;

            // Continuing the example, 100 + 13 = 113, and a center of gravity of 0.25 extends that
            // to ceil(113 / 0.75) = 151 before the floors below are applied.
            capacityBestSpareTime += capacityForLoadBalancing;
            int maximumCapacity = ExtendBufferCapacity(bufferInfo, capacityBestSpareTime);
            maximumCapacity = Math.Max(maximumCapacity, storage.MaximumFetchSize);
            if (capacityNeededToCacheEverything)
            {
                // Before any rate exists, the capacity never drops below the current one.
                maximumCapacity = Math.Max(maximumCapacity, bufferInfo.Capacity);
            }
            else
            {
                maximumCapacity = ShrinkBufferCapacity(bufferInfo, maximumCapacity);
            }

            return maximumCapacity;
        }

        private static Storage GetStorage(BufferInfo bufferInfo)
        {
            Storage storage = bufferInfo.State as Storage;
            return storage;
        }

        private static double GetConsumptionRate(BufferInfo bufferInfo)
        {
            Storage storage = GetStorage(bufferInfo);

            double itemsConsumedPerSecond = GetItemsConsumedPerSecond(bufferInfo);
            // Non-positive readings fall back to the last positive rate, and only positive
            // readings are stored, so once one exists the result stays positive.
            if (itemsConsumedPerSecond <= 0)
            {
                if (storage.ConsumptionRate.HasValue)
                {
                    itemsConsumedPerSecond = storage.ConsumptionRate.Value;
                }
            }
            else
            {
                storage.ConsumptionRate = itemsConsumedPerSecond;
            }

            return itemsConsumedPerSecond;
        }

        private static TimeSpan GetResponseTime(BufferInfo bufferInfo)
        {
            Storage storage = GetStorage(bufferInfo);

            TimeSpan averageResponseTime = GetResponseTime(bufferInfo.RequestsHistory);
            // Uses the same fallback as the consumption rate, giving TimeSpan.Zero until a
            // positive average has been seen.
            if (averageResponseTime <= TimeSpan.Zero)
            {
                averageResponseTime = storage.ResponseTime.GetValueOrDefault(TimeSpan.Zero);
            }
            else
            {
                storage.ResponseTime = averageResponseTime;
            }

            return averageResponseTime;
        }

        private static double GetSpareTimeInSeconds()
        {
            double spareTime = SpareTime.TotalSeconds;
            return Math.Max(spareTime, 0);
        }

        private static int ExtendBufferCapacity(BufferInfo bufferInfo, int minimumCapacity)
        {
            double centerOfGravity = bufferInfo.CenterOfGravity;
            // Outside the open interval (0, 1), including at its ends, the capacity is returned
            // unchanged.
            if (centerOfGravity > 0 && centerOfGravity < 1)
            {
                // The larger side is at least 0.5, so a positive capacity grows by up to double:
                // 0.5 exactly doubles it, while 0.9 divides it by 0.9.
                double ratio = Math.Max(centerOfGravity, 1 - centerOfGravity);
                double extendedCapacity = minimumCapacity / ratio;
                // NaN or infinity falls back to the input, and results above int.MaxValue are
                // capped.
                return double.IsNaN(extendedCapacity) || double.IsInfinity(extendedCapacity)
                    ? minimumCapacity
                    : extendedCapacity > int.MaxValue
                        ? int.MaxValue
                        : (int)Math.Ceiling(extendedCapacity);
            }

            return minimumCapacity;
        }

        private static int ShrinkBufferCapacity(BufferInfo bufferInfo, int maximumCapacity)
        {
            Storage storage = GetStorage(bufferInfo);

            // The result never falls below the current capacity except through the stepwise shrink
            // below.
            int capacity = Math.Max(maximumCapacity, bufferInfo.Capacity);

            // Shrinking is considered only when the target is smaller than the number of items
            // held.
            if (maximumCapacity < bufferInfo.Size)
            {
                // Example: with Capacity 1000, Size 900 and a target of 300, the margin is 200 and
                // 300 is not above 800, so the streak advances; on the 21st such call, ceil(700 ×
                // 0.2) = 140 is removed, giving 860.
                int shrinkMargin = (int)Math.Floor(bufferInfo.Capacity * ShrinkThresholdRatio);

                if (maximumCapacity > bufferInfo.Capacity - shrinkMargin)
                {
                    // A target close to the current capacity resets the streak and keeps the
                    // capacity.
                    storage.ShrinkCount = 0;
                }
                else if (storage.ShrinkCount >= ShrinkCountToReleaseItems)
                {
                    int shrinkSize = (int)Math.Ceiling((bufferInfo.Capacity - maximumCapacity) * ShrinkRatio);
                    capacity -= shrinkSize;

                    storage.ShrinkCount = 0;
                }
                else
                {
                    ++storage.ShrinkCount;
                }
            }
            else
            {
                // Any call whose target covers the items held breaks the streak.
                storage.ShrinkCount = 0;
            }

            return capacity;
        }

        private static int GetMaximumFetchSize(IEnumerable<BufferRequestInfo> requestsHistory)
        {
            // Starting at zero means that negative fetch sizes and an empty history both yield 0.
            int maximum = 0;

            foreach (BufferRequestInfo requestInfo in requestsHistory)
            {
                PassivePreFetchingBufferRequestInfo prefetchInfo = requestInfo as PassivePreFetchingBufferRequestInfo;
                if (prefetchInfo != null)
                {
                    maximum = Math.Max(maximum, prefetchInfo.FetchSize);
                }
            }

            return maximum;
        }

        private static double GetItemsConsumedPerSecond(BufferInfo bufferInfo)
        {
            DateTime now = DateTime.Now;

            // Keeps requests that are not active prefetches and are no older than SpareTime,
            // newest first, so Last() below is the oldest.
            List<BufferRequestInfo> requests = bufferInfo
                .RequestsHistory
                .Where(ri => ri is ActivePreFetchingBufferRequestInfo == false && now.Subtract(ri.TimeStamp) <= SpareTime)
                .OrderByDescending(ri => ri.TimeStamp)
                .ToList();

            double consumptionRate = 0;
            if (requests.Count > 0)
            {
                requests.ForEach(ri =>
                {
                    consumptionRate += ri.FetchSize;
                });

                TimeSpan date = now.Subtract(requests.Last().TimeStamp);
                // Elapsed time since the oldest kept request, floored at 0.1 s.
                double timeSpan = Math.Max(0.1, date.TotalSeconds);

                // A single request is never effectively divided (the divisor would be 1), so its
                // fetch size is the rate. Example: three fetches of 50, the oldest 4 s ago, give
                // 150 / min(4, 3) = 50 items per second.
                if (requests.Count > 1 || timeSpan >= 1)
                {
                    consumptionRate /= Math.Min(timeSpan, requests.Count);
                }
            }

            return consumptionRate;
        }

        private static TimeSpan GetResponseTime(IEnumerable<BufferRequestInfo> requestsHistory)
        {
            TimeSpan passivePreFetchResponseTime = GetAverageResponseTime(requestsHistory.Where(ri => ri is PassivePreFetchingBufferRequestInfo).Select(ri => ri.ResponseTime));
            TimeSpan activePreFetchResponseTime = GetAverageResponseTime(requestsHistory.Where(ri => ri is ActivePreFetchingBufferRequestInfo).Select(ri => ri.ResponseTime));

            // Each kind is averaged separately; if one kind has no positive average the other is
            // used alone, otherwise both averages weigh equally regardless of how many requests
            // each has.
            if (passivePreFetchResponseTime <= TimeSpan.Zero)
            {
                return activePreFetchResponseTime;
            }
            else if (activePreFetchResponseTime <= TimeSpan.Zero)
            {
                return passivePreFetchResponseTime;
            }
            else
            {
                return TimeSpan.FromSeconds((activePreFetchResponseTime + passivePreFetchResponseTime).TotalSeconds / 2);
            }
        }

        private static TimeSpan GetAverageResponseTime(IEnumerable<TimeSpan> responseTimes)
        {
            TimeSpan totalResponseTime = TimeSpan.Zero;

            int count = 0;
            foreach (TimeSpan responseTime in responseTimes)
            {
                totalResponseTime += responseTime;
                ++count;
            }

            // Covers the empty case (zero) and a single value (the value itself) without dividing.
            if (count <= 1)
            {
                return totalResponseTime;
            }
            else
            {
                return TimeSpan.FromMilliseconds(totalResponseTime.TotalMilliseconds / count);
            }
        }
    }
}
