/*
 * Serves jump-move-and-fetch requests from a cache of data paths and reads ahead from the child
 * enumerator so later requests can be answered from memory. A request is first tried against the
 * cache by PeekBuffer. On a miss it joins a FIFO queue, and queued requests are sent one at a time
 * as enlarged "passive" fetches. When the queue is empty, a 50 ms dispatcher timer triggers an
 * "active" prefetch that moves the cache window toward a center-of-gravity item. Every path
 * records timing into a request history, which the buffer configuration reads to size the cache,
 * and SyncRoot guards all shared state.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows.Threading;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Adds buffering on top of the group cache: it sizes the cache, trims it around a remembered
  /// item, and serializes every call to the child enumerator through one running-operation slot.
  /// </summary>
  internal sealed class BufferingEnumerator : GroupCacheEnumeratorBase
  {
    // Fields...
    private bool m_disposed;
    /// <summary>
    /// May be null; GetBufferConfiguration then falls back to a disabled configuration.
    /// </summary>
    private IBufferConfigurable m_bufferManager;
    /// <summary>
    /// The one child call in flight (a queued fetch or an active prefetch); while it is set,
    /// IsRunning is true and no other fetch or prefetch starts.
    /// </summary>
    private JumpMoveAndFetchAsyncResult m_runningOperation;
    /// <summary>
    /// Shared statistics object that GetBufferInfo refreshes on each use; it is set to null on
    /// dispose.
    /// </summary>
    private BufferInfo m_bufferInfo = new BufferInfo();
    /// <summary>
    /// Newest entry first, trimmed at the old end to the configured history length by
    /// RecordRequest.
    /// </summary>
    private LinkedList<BufferRequestInfo> m_requestsHistory = new LinkedList<BufferRequestInfo>();
    /// <summary>
    /// Caller requests not answered from the cache, in arrival order; the head stays in the list
    /// until its fetch completes.
    /// </summary>
    private LinkedList<JumpMoveAndFetchAsyncResult> m_requestsQueue = new LinkedList<JumpMoveAndFetchAsyncResult>();
    /// <summary>
    /// One-shot timer: it is started when the enumerator goes idle and stopped on its first tick
    /// before prefetching.
    /// </summary>
    private DispatcherTimer m_activePreFetchingTimer = new DispatcherTimer();
    private BufferDataHelper m_dataHelper;
    /// <summary>
    /// Lazily created fallback configuration, used only when the manager supplies none.
    /// </summary>
    private BufferConfiguration m_bufferConfiguration;
    /// <summary>
    /// The item the cache is balanced around; trimming and active prefetching both try to keep it
    /// at the configured relative position in the cache.
    /// </summary>
    private ItemPosition m_centerOfGravity;

    // Methods...
    internal BufferingEnumerator(IAsyncEnumerator<DataPath> childEnumerator, IBufferConfigurable bufferManager, BufferDataHelper dataHelper) : 
      base(childEnumerator, dataHelper, dataHelper, dataHelper, 0)
    {
      // The same helper serves as the base's three helper arguments and as the context source, so
      // it is required.
      if (dataHelper == null)
        throw new ArgumentNullException("dataHelper");
      this.m_bufferManager = bufferManager;
      this.m_dataHelper = dataHelper;
      this.m_activePreFetchingTimer.Interval = BufferingEnumerator.ActivePreFetchingIdleInterval;
      // The handler is removed again only by a tick that happens after dispose.
      this.m_activePreFetchingTimer.Tick += new EventHandler(this.OnStartPreFetching);
    }

    /// <summary>
    /// Completes synchronously when the cache can answer; otherwise the result completes later,
    /// once the queued fetch finishes.
    /// </summary>
    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch(JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state)
    {
      JumpMoveAndFetchAsyncResult asyncResult = new JumpMoveAndFetchAsyncResult(BufferingEnumerator.JumpMoveAndFetchCallId, callback, state, parameters);
      if (!this.PeekBuffer(parameters, asyncResult))
        this.EnqueueQuery(parameters, asyncResult);
      return asyncResult;
    }

    public override JumpMoveAndFetchResult<DataPath> EndJumpMoveAndFetch(
      JumpMoveAndFetchAsyncResult asyncResult)
    {
      // Rejects results that were not created by BeginJumpMoveAndFetch.
      asyncResult.ValidateCallEnd(BufferingEnumerator.JumpMoveAndFetchCallId);
      return asyncResult.GetCallResult<JumpMoveAndFetchResult<DataPath>>();
    }

    /// <summary>
    /// Splits removeCount between the two ends of the cache so the center-of-gravity item ends up
    /// near its configured fraction of the remaining items.
    /// </summary>
    protected override void TrimCache(int removeCount, int topLimitIndex, out int removeFromStart, out int removeFromEnd)
    {
      lock (this.SyncRoot)
      {
        // Without a center of gravity, or when nothing is removed, the base split applies.
        if (removeCount == 0 || this.m_centerOfGravity == null)
        {
          base.TrimCache(removeCount, topLimitIndex, out removeFromStart, out removeFromEnd);
        }
        else
        {
          int count = this.CachedItems.Count;
          int? index = this.FindIndex(this.GetCurrentContext(), (SourcePosition) this.m_centerOfGravity, 0L, 1);
          int num1 = index.HasValue ? index.Value : -1;
          // Falls back when the center item is not cached or when every item would be removed.
          if (num1 < 0 || num1 >= count || count - removeCount <= 0)
          {
            base.TrimCache(removeCount, topLimitIndex, out removeFromStart, out removeFromEnd);
          }
          else if (count - removeCount == 1)
          {
            removeFromStart = num1;
            removeFromEnd = removeCount - removeFromStart;
          }
          else
          {
            // num2 is where the center item should sit after trimming. For example, count 100,
            // removeCount 20, fraction 0.5 and center index 50 give num2 = 40, so 10 are removed
            // from the start and 10 from the end. With index 70, all 20 come from the start.
            int num2 = (int) Math.Ceiling(this.m_bufferInfo.CenterOfGravity * (double) (count - removeCount));
            removeFromStart = Math.Min(num1 - num2, removeCount);
            removeFromEnd = Math.Min(removeCount - removeFromStart, removeCount);
            if (removeFromStart < 0)
              removeFromStart = 0;
            else if (removeFromEnd < 0)
              removeFromStart = removeFromStart + -removeFromEnd;
            // Whatever the adjustments above, the two parts always add up to removeCount.
            removeFromEnd = removeCount - removeFromStart;
          }
        }
      }
    }

    protected sealed override DataSourceContext GetCurrentContext()
    {
      return this.m_dataHelper.GetContext();
    }

    /// <summary>
    /// Keeps the center of gravity valid when a group expands or collapses.
    /// </summary>
    internal override void ExpansionChanging(ExpansionAction action, DataPath path)
    {
      base.ExpansionChanging(action, path);
      lock (this.SyncRoot)
      {
        if (this.m_centerOfGravity != null)
        {
          DataPath dataPath = (DataPath) this.m_centerOfGravity.Item;
          // When the changed group contains the center item, the group's own path becomes the
          // center. A center item that is no longer cached is dropped.
          if (path != null && path.IsAncestorOf(dataPath))
            this.m_centerOfGravity = new ItemPosition(path);
          else if (!this.CachedItems.Contains(dataPath))
            this.m_centerOfGravity = (ItemPosition) null;
        }
        if (this.m_centerOfGravity != null || this.CachedItems.Count <= 0)
          return;
        // With no center, the middle cached item is chosen; for example, 7 cached items give index
        // 3.
        int index = this.CachedItems.Count / 2;
        this.m_centerOfGravity = new ItemPosition(this.CachedItems[index]);
      }
    }

    /// <summary>
    /// Direction comes from the fetch count, or from the move count when nothing is fetched.
    /// </summary>
    private static int GetFetchDirection(long moveSize, int fetchSize)
    {
      if (fetchSize == 0)
        return DataUtils.GetUnit(moveSize);
      return DataUtils.GetUnit(fetchSize);
    }

    /// <summary>
    /// Fetching zero or one item is not worth a separate request.
    /// </summary>
    private static bool IsValuableFetch(int fetchSize)
    {
      return Math.Abs(fetchSize) > 1;
    }

    private static double RoundTowardZero(double value)
    {
      if (value < 0.0)
        return Math.Ceiling(value);
      return Math.Floor(value);
    }

    /// <summary>
    /// Computes the enlarged fetch sent to the child for a queued request. It resizes the cache
    /// first, then adds the passive prefetch size to the requested count. The total is limited by
    /// the room the center-of-gravity fraction leaves on the fetch side, and it is never smaller
    /// than the request.
    /// </summary>
    private int GetPassiveFetchSize(JumpMoveAndFetchParameters parameters)
    {
      lock (this.SyncRoot)
      {
        // The requested count is passed so the reported size is at least that large when capacity
        // is chosen.
        BufferInfo bufferInfo1 = this.GetBufferInfo(parameters.ExpectedFetchCount);
        BufferConfiguration bufferConfiguration = bufferInfo1.BufferConfiguration;
        int capacity = bufferConfiguration.FindBufferCapacity(bufferInfo1);
        this.SetBufferSize(capacity);
        BufferInfo bufferInfo2 = this.GetBufferInfo();
        int num1 = bufferConfiguration.FindPassivePreFetchSize(bufferInfo2);
        int fetchDirection = BufferingEnumerator.GetFetchDirection(parameters.ExpectedMoveCount, parameters.ExpectedFetchCount);
        int num2 = (Math.Abs(parameters.ExpectedFetchCount) + num1) * fetchDirection;
        if (num2 == 0)
        {
          // A zero total falls back to the requested count, or to the direction when that count is
          // zero too.
          num2 = parameters.ExpectedFetchCount != 0 ? parameters.ExpectedFetchCount : Math.Sign(fetchDirection);
        }
        else
        {
          int num4 = capacity;
          if (bufferInfo2.Size > 0)
          {
            double num5 = bufferInfo2.CenterOfGravity;
            // Room ahead is the share of capacity past the center fraction. For example, capacity
            // 100 and fraction 0.5 allow at most 50, so a forward request of 10 plus a prefetch of
            // 60 is cut from 70 down to 50.
            double num6 = fetchDirection >= 0 ? 1.0 - num5 : num5;
            int num7 = (int) Math.Floor((double) capacity * num6);
            num4 = Math.Max(0, Math.Min(capacity, num7));
          }
          if (Math.Abs(num2) > num4)
            num2 = num4 * fetchDirection;
        }
        if (Math.Abs(num2) < Math.Abs(parameters.ExpectedFetchCount))
          num2 = parameters.ExpectedFetchCount;
        return num2;
      }
    }

    /// <summary>
    /// Turns the wanted shift of the cache window into a move and a fetch that start at the center
    /// item. The move skips past the cached items on that side; the fetch is limited by the active
    /// prefetch size.
    /// </summary>
    private void GetActiveFetchSize(DataSourceContext context, out int moveCount, out int fetchCount)
    {
      lock (this.SyncRoot)
      {
        moveCount = 0;
        fetchCount = 0;
        BufferInfo bufferInfo = this.GetBufferInfo();
        BufferConfiguration bufferConfiguration = bufferInfo.BufferConfiguration;
        int capacity = bufferConfiguration.FindBufferCapacity(bufferInfo);
        this.SetBufferSize(capacity);
        int sourcePositionIndex;
        int centerOfGravityFromCenterOfGravity = this.GetActivePreFetchSizeFromCenterOfGravity(context, out sourcePositionIndex);
        if (!BufferingEnumerator.IsValuableFetch(centerOfGravityFromCenterOfGravity))
          return;
        int num1 = bufferConfiguration.FindActivePreFetchSize(bufferInfo);
        int num2 = Math.Sign(centerOfGravityFromCenterOfGravity);
        // num3 counts the cached items from the center to the edge in the fetch direction, the
        // center included. For example, 80 cached items, center index 30 and a forward shift give
        // 50.
        int num3 = num2 >= 0 ? this.CachedItems.Count - sourcePositionIndex : sourcePositionIndex + 1;
        // Only the part of the wanted shift beyond the cached items needs fetching. For example, a
        // shift of 70 with num3 = 50 fetches min(active size, 20).
        int num4 = Math.Min(num1, Math.Abs(centerOfGravityFromCenterOfGravity) - num3);
        if (!BufferingEnumerator.IsValuableFetch(num4))
          return;
        moveCount = num3 * num2;
        fetchCount = num4 * num2;
      }
    }

    /// <summary>
    /// Returns a signed count of items to fetch so the center item comes back to its configured
    /// fraction of the cache, and outputs the center's cache index. It returns 0 when no shift is
    /// needed or possible.
    /// </summary>
    private int GetActivePreFetchSizeFromCenterOfGravity(
      DataSourceContext context,
      out int sourcePositionIndex)
    {
      lock (this.SyncRoot)
      {
        sourcePositionIndex = -1;
        int cacheSize = this.CacheSize;
        int count = this.CachedItems.Count;
        // Nothing to do when there is no center, the cache is over its target size or under 3
        // items, or it already spans the whole source.
        if (this.m_centerOfGravity == null || cacheSize < count || cacheSize < 3 || this.IsCacheAtStart && this.IsCacheAtEnd)
          return 0;
        int? index = this.FindIndex(context, (SourcePosition) this.m_centerOfGravity, 0L, 1);
        sourcePositionIndex = index.HasValue ? index.Value : -1;
        if (sourcePositionIndex < 0 || sourcePositionIndex >= count)
          return 0;
        BufferInfo bufferInfo = this.GetBufferInfo();
        double centerOfGravity = bufferInfo.CenterOfGravity;
        // num1 is the target index of the center. num2 is the backward reach needed (negative),
        // and num3 is the forward reach. For example, cache size 100 and fraction 0.5 give 49, -50
        // and 51.
        int num1 = (int) Math.Floor(centerOfGravity * (double) (cacheSize - 1));
        int num2 = -num1 - 1;
        int num3 = cacheSize - num1;
        int num4;
        // While the cache is not full, it grows toward the side missing more items. For example,
        // 60 items with the center at 20 miss 29 before and 11 after, so the result is -50.
        if (count < cacheSize)
        {
          int num5 = num1 - sourcePositionIndex;
          int num6 = cacheSize - (num1 + (count - sourcePositionIndex));
          num4 = num5 > num6 ? num2 : num3;
        }
        else
        {
          // In a full cache, drift is compared to the threshold on the 0..1 scale. For example,
          // index 79 of 100 gives 0.798, a drift of 0.298 and num7 = 29, so the result is 51 + 29
          // = 80.
          double num5 = (double) sourcePositionIndex / (double) (cacheSize - 1);
          double num6 = num5 - centerOfGravity;
          double centerOfGravityThreshold = bufferInfo.CenterOfGravityThreshold;
          if (num6 == 0.0 || Math.Abs(num6) < centerOfGravityThreshold)
            return 0;
          int num7 = (int) BufferingEnumerator.RoundTowardZero(num6 * (double) cacheSize);
          if (num7 == 0)
            return 0;
          num4 = num6 < 0.0 ? num2 : num3;
          num4 += num7;
        }
        // At the source start the value is raised to a positive count, so fetching goes forward.
        // At the end it is capped to a negative count, so fetching goes backward.
        if (this.IsCacheAtStart)
          num4 = Math.Max(num4, cacheSize - sourcePositionIndex);
        else if (this.IsCacheAtEnd)
          num4 = Math.Min(num4, count - cacheSize - sourcePositionIndex - 1);
        return num4;
      }
    }

    /// <summary>
    /// Wraps a child fetch enlarged by GetPassiveFetchSize, then trims the answer back to what the
    /// caller asked for. The extra items stay in the cache for later requests.
    /// </summary>
    private IAsyncResult BeginPassivePreFetching(
      JumpMoveAndFetchParameters parameters,
      AsyncCallback callback,
      object state)
    {
      int passiveFetchSize = this.GetPassiveFetchSize(parameters);
      JumpMoveAndFetchParameters preFetchParameters = parameters.CreateWithNewFetchCount(passiveFetchSize);
      JumpMoveAndFetchAsyncResult asyncResult = new JumpMoveAndFetchAsyncResult(BufferingEnumerator.PassivePreFetchingCallId, callback, state, parameters);
      BufferingEnumerator.Watch watch = new BufferingEnumerator.Watch();
      asyncResult.AddDependentCall((Func<AsyncCallback, object, IAsyncResult>) ((cb, st) =>
      {
        watch.Start();
        return base.BeginJumpMoveAndFetch(preFetchParameters, cb, st);
      }), (Func<AsyncResult, IAsyncResult, DependentCallResult>) ((par, iar) =>
      {
        JumpMoveAndFetchResult<DataPath> moveAndFetchResult = base.EndJumpMoveAndFetch((JumpMoveAndFetchAsyncResult) iar);
        // After dispose, or with no child result, the call yields a null result.
        if (this.m_disposed || moveAndFetchResult == null)
          return new DependentCallResult((object) null);
        TimeSpan timeSpan = watch.Stop();
        this.RecordRequest((BufferRequestInfo) new PassivePreFetchingBufferRequestInfo(moveAndFetchResult.ExpectedFetchCount, parameters.ExpectedFetchCount, timeSpan, DateTime.Now));
        RelativeOffset relativeOffset = moveAndFetchResult.EndPositionOffset;
        SourcePosition sourcePosition = moveAndFetchResult.EndPositionObject;
        bool flag = moveAndFetchResult.Result;
        ICollection<DataPath> dataPaths = moveAndFetchResult.FetchedItems;
        // Trimming applies only when the child returned at least as many items as requested.
        if (moveAndFetchResult.FetchedItems != null && moveAndFetchResult.FetchedItems.Count > 0 && Math.Abs(asyncResult.ExpectedFetchCount) <= moveAndFetchResult.FetchedItems.Count)
        {
          if (asyncResult.ExpectedFetchCount == 0)
          {
            // For a move-only request, no items are returned. The end position becomes the first
            // fetched item, and the offset is pulled back by the whole fetch displacement.
            dataPaths = (ICollection<DataPath>) new List<DataPath>();
            if (moveAndFetchResult.FetchedItems.Count > 0)
            {
              sourcePosition = (SourcePosition) new ItemPosition(moveAndFetchResult.FetchedItems.First<DataPath>());
              relativeOffset = DataUtils.CalculateRelativeOffset(relativeOffset, (long) -moveAndFetchResult.GetFetchDisplacement());
            }
          }
          else
          {
            // The first |requested| items are kept, and the end position moves to the last kept
            // item. The offset is corrected by the fetch displacement minus the requested count
            // less one unit.
            List<DataPath> list = moveAndFetchResult.FetchedItems.Take<DataPath>(Math.Abs(asyncResult.ExpectedFetchCount)).ToList<DataPath>();
            int fetchUnit = asyncResult.ExpectedFetchCount - asyncResult.GetFetchUnit();
            sourcePosition = (SourcePosition) new ItemPosition(list[list.Count - 1]);
            relativeOffset = DataUtils.CalculateRelativeOffset(relativeOffset, (long) -(moveAndFetchResult.GetFetchDisplacement() - fetchUnit));
            dataPaths = (ICollection<DataPath>) list;
          }
          // Any trimmed answer counts as successful.
          flag = true;
        }
        // The end of what the caller sees becomes the new center of gravity.
        this.UpdateCenterOfGravity(parameters.Context, sourcePosition as ItemPosition, dataPaths);
        return new DependentCallResult((object) new JumpMoveAndFetchResult<DataPath>((AsyncResultBase) asyncResult, moveAndFetchResult.ActualMoveCount, dataPaths, flag, sourcePosition, relativeOffset, moveAndFetchResult.TotalCount));
      }));
      asyncResult.Start();
      return (IAsyncResult) asyncResult;
    }

    private JumpMoveAndFetchResult<DataPath> EndPassivePreFetching(JumpMoveAndFetchAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(BufferingEnumerator.PassivePreFetchingCallId);
      return asyncResult.GetCallResult<JumpMoveAndFetchResult<DataPath>>();
    }

    /// <summary>
    /// Tries to answer from the cache alone. On a hit, it logs a success, resizes the cache, moves
    /// the center, arms the prefetch timer and completes asyncResult synchronously; on a miss, it
    /// returns false and changes nothing.
    /// </summary>
    private bool PeekBuffer(
      JumpMoveAndFetchParameters parameters,
      JumpMoveAndFetchAsyncResult asyncResult)
    {
      BufferingEnumerator.Watch watch = new BufferingEnumerator.Watch();
      watch.Start();
      bool flag = this.CacheJumpMoveAndFetch(parameters, out long actualMoveCount, out IList<DataPath> fetchedItems, out SourcePosition endPositionObject, out int? _, out bool succeeded, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount);
      TimeSpan elapsedTime = watch.Stop();
      if (!succeeded)
        return false;
      DataSourceContext context = this.GetContext(parameters);
      bool isFetchingForward = BufferingEnumerator.GetFetchDirection(parameters.ExpectedMoveCount, parameters.ExpectedFetchCount) >= 0;
      // The logged size is the number of cached items between the center and the cache edge in the
      // fetch direction.
      int fetchCount = this.GetItemsCountFromCenterOfGravity(context, isFetchingForward);
      this.RecordRequest((BufferRequestInfo) new SuccessBufferRequestInfo(parameters.ExpectedFetchCount, fetchCount, elapsedTime, DateTime.Now));
      lock (this.SyncRoot)
      {
        BufferInfo bufferInfo = this.GetBufferInfo();
        BufferConfiguration bufferConfiguration = bufferInfo.BufferConfiguration;
        int capacity = bufferConfiguration.FindBufferCapacity(bufferInfo);
        this.SetBufferSize(capacity);
        this.UpdateCenterOfGravity(context, endPositionObject as ItemPosition, fetchedItems);
      }
      this.StartPreFetching();
      JumpMoveAndFetchResult<DataPath> moveAndFetchResult = new JumpMoveAndFetchResult<DataPath>((AsyncResultBase) asyncResult, new long?(actualMoveCount), (ICollection<DataPath>) fetchedItems, flag, endPositionObject, endPositionOffset, totalCount);
      asyncResult.StartSync(moveAndFetchResult);
      return true;
    }

    private void EnqueueQuery(
      JumpMoveAndFetchParameters parameters,
      JumpMoveAndFetchAsyncResult asyncResult)
    {
      // flag captures whether the queue was idle before adding, so only the first waiting request
      // starts a fetch; later ones wait for StartNextQuery.
      bool flag;
      lock (this.SyncRoot)
      {
        if (this.m_disposed)
          return;
        flag = !this.IsRunning;
        this.m_requestsQueue.AddLast(asyncResult);
        if (flag)
          this.DequeueQuery(false);
      }
    }

    /// <summary>
    /// Starts the queue head while holding the running slot. isAsyncResult is true when it is
    /// called after a previous operation, and the head is then first retried against the cache,
    /// which that operation may have filled.
    /// </summary>
    private void DequeueQuery(bool isAsyncResult)
    {
      JumpMoveAndFetchAsyncResult asyncResult;
      lock (this.SyncRoot)
      {
        // At most one operation runs; a busy or empty queue leaves this call without effect.
        if (this.m_disposed || this.m_requestsQueue.Count <= 0 || this.IsRunning)
          return;
        asyncResult = this.m_requestsQueue.First.Value;
        this.SetRunningOperation(asyncResult);
      }
      JumpMoveAndFetchParameters parameters = AsyncResultsExtensions.GetParameters(asyncResult);
      if (isAsyncResult)
      {
        JumpMoveAndFetchAsyncResult peekAsyncResult = new JumpMoveAndFetchAsyncResult(asyncResult.CallId, (AsyncCallback) null, (object) null, parameters);
        if (this.PeekBuffer(parameters, peekAsyncResult))
        {
          // A cache hit releases the slot and starts the next step before the caller's result
          // completes asynchronously.
          lock (this.SyncRoot)
            this.m_requestsQueue.RemoveFirst();
          this.SetRunningOperation((JumpMoveAndFetchAsyncResult) null);
          JumpMoveAndFetchResult<DataPath> callResult = peekAsyncResult.GetCallResult<JumpMoveAndFetchResult<DataPath>>();
          this.StartNextQuery();
          asyncResult.StartAsync(callResult);
          return;
        }
      }
      JumpMoveAndFetchAsyncResult fetchAsyncResult = new JumpMoveAndFetchAsyncResult(asyncResult.CallId, (AsyncCallback) null, (object) null, parameters);
      fetchAsyncResult.Start((Func<AsyncCallback, object, IAsyncResult>) ((cb, st) => this.BeginPassivePreFetching(parameters, cb, st)), (Func<AsyncResult, IAsyncResult, DependentCallResult>) ((par, iar) =>
      {
        lock (this.SyncRoot)
        {
          // The head is dequeued only when its fetch ends, so EnqueueQuery sees a non-empty queue
          // meanwhile.
          if (this.m_requestsQueue.Any<JumpMoveAndFetchAsyncResult>())
            this.m_requestsQueue.RemoveFirst();
        }
        JumpMoveAndFetchResult<DataPath> moveAndFetchResult;
        try
        {
          moveAndFetchResult = this.EndPassivePreFetching((JumpMoveAndFetchAsyncResult) iar);
        }
        finally
        {
          // The slot is released even if ending the call throws.
          this.SetRunningOperation((JumpMoveAndFetchAsyncResult) null);
        }
        if (this.m_disposed || moveAndFetchResult == null)
          return new DependentCallResult((object) null);
        this.StartNextQuery();
        // Synchronous completion is reported only when the whole chain ran synchronously from the
        // caller's own Begin call.
        if (iar.CompletedSynchronously && !isAsyncResult)
          asyncResult.StartSync(moveAndFetchResult);
        else
          asyncResult.StartAsync(moveAndFetchResult);
        return new DependentCallResult((object) null);
      }));
    }

    /// <summary>
    /// Runs on the timer tick. If idle, it fetches from the center item in the direction that
    /// rebalances the cache, holding the running slot until the child call ends.
    /// </summary>
    private void PreFetch()
    {
      JumpMoveAndFetchParameters parameters;
      JumpMoveAndFetchAsyncResult asyncResult;
      lock (this.SyncRoot)
      {
        if (!this.IsActivePreFetchingRunnable())
          return;
        DataSourceContext currentContext = this.GetCurrentContext();
        this.GetActiveFetchSize(currentContext, out int moveCount, out int fetchCount);
        if (fetchCount == 0)
          return;
        parameters = new JumpMoveAndFetchParameters((SourcePosition) this.m_centerOfGravity, (long) moveCount, fetchCount, currentContext);
        asyncResult = new JumpMoveAndFetchAsyncResult(BufferingEnumerator.ActivePreFetchingCallId, new AsyncCallback(this.PreFetchCallback), (object) null, parameters);
        this.SetRunningOperation(asyncResult);
      }
      BufferingEnumerator.Watch watch = new BufferingEnumerator.Watch();
      asyncResult.Start((Func<AsyncCallback, object, IAsyncResult>) ((cb, st) =>
      {
        watch.Start();
        return base.BeginJumpMoveAndFetch(parameters, cb, st);
      }), (Func<AsyncResult, IAsyncResult, DependentCallResult>) ((par, iar) =>
      {
        JumpMoveAndFetchResult<DataPath> moveAndFetchResult;
        try
        {
          moveAndFetchResult = base.EndJumpMoveAndFetch((JumpMoveAndFetchAsyncResult) iar);
        }
        finally
        {
          this.SetRunningOperation((JumpMoveAndFetchAsyncResult) null);
        }
        if (this.m_disposed || moveAndFetchResult == null)
          return new DependentCallResult((object) null);
        TimeSpan timeSpan = watch.Stop();
        int num = moveAndFetchResult.FetchedItems != null ? moveAndFetchResult.FetchedItems.Count : 0;
        this.RecordRequest((BufferRequestInfo) new ActivePreFetchingBufferRequestInfo(num, timeSpan, DateTime.Now));
        return new DependentCallResult((object) moveAndFetchResult);
      }));
      // StartNextQuery is called here for synchronous completion and from PreFetchCallback
      // otherwise, so it runs once per prefetch.
      if (!asyncResult.IsCompleted || !asyncResult.CompletedSynchronously)
        return;
      this.StartNextQuery();
    }

    private void PreFetchCallback(IAsyncResult asyncResult)
    {
      if (asyncResult.IsCompleted && asyncResult.CompletedSynchronously)
        return;
      this.StartNextQuery();
    }

    /// <summary>
    /// Pending caller requests take priority over read-ahead; an empty queue only arms the prefetch
    /// timer.
    /// </summary>
    private void StartNextQuery()
    {
      lock (this.SyncRoot)
      {
        if (this.m_requestsQueue.Count == 0)
          this.StartPreFetching();
        else
          this.StartFetching();
      }
    }

    private void SetBufferSize(int capacity)
    {
      // The buffer capacity becomes the cache's target size.
      this.SetCacheSize(capacity, 0.0);
    }

    private BufferInfo GetBufferInfo()
    {
      return this.GetBufferInfo(this.CacheSize);
    }

    /// <summary>
    /// Refreshes the shared info with the cached count, the larger of cache size and |fetchSize|,
    /// and the request history, then lets the current configuration prepare it. After dispose it
    /// returns null.
    /// </summary>
    private BufferInfo GetBufferInfo(int fetchSize)
    {
      if (this.m_bufferInfo != null)
      {
        lock (this.SyncRoot)
        {
          int num1 = Math.Max(this.CacheSize, Math.Abs(fetchSize));
          int count = this.CachedItems.Count;
          this.m_bufferInfo.Update(count, num1, this.m_requestsHistory);
          BufferConfiguration bufferConfiguration = this.GetBufferConfiguration();
          if (bufferConfiguration != null)
            BufferConfiguration.Prepare(bufferConfiguration, this.m_bufferInfo);
        }
      }
      return this.m_bufferInfo;
    }

    /// <summary>
    /// The manager's configuration is read on every call, so replacing it takes effect on the next
    /// request.
    /// </summary>
    private BufferConfiguration GetBufferConfiguration()
    {
      BufferConfiguration bufferConfiguration = (BufferConfiguration) null;
      if (this.m_bufferManager != null)
        bufferConfiguration = this.m_bufferManager.BufferConfiguration;
      if (bufferConfiguration == null)
      {
        lock (this.SyncRoot)
        {
          if (this.m_bufferConfiguration == null)
            this.m_bufferConfiguration = (BufferConfiguration) new DisabledBufferConfiguration();
        }
        bufferConfiguration = this.m_bufferConfiguration;
      }
      return bufferConfiguration;
    }

    /// <summary>
    /// Counts the cached items from the center to the edge in the given direction, center included;
    /// for example, 80 items with the center at 30 give 50 forward or 31 backward. It returns 0
    /// when the center is missing or not cached.
    /// </summary>
    private int GetItemsCountFromCenterOfGravity(
      DataSourceContext context,
      bool isFetchingForward)
    {
      lock (this.SyncRoot)
      {
        if (this.m_centerOfGravity != null)
        {
          int count = this.CachedItems.Count;
          int? index = this.FindIndex(context, (SourcePosition) this.m_centerOfGravity, 0L, 1);
          int num = index.HasValue ? index.Value : -1;
          if (num >= 0 && num < count)
            return isFetchingForward ? count - num : num + 1;
        }
        return 0;
      }
    }

    private void UpdateCenterOfGravity(
      DataSourceContext context,
      ItemPosition position,
      ICollection<DataPath> items)
    {
      lock (this.SyncRoot)
      {
        // Results from an outdated context are ignored.
        if (!this.MatchCurrentContext(context))
          return;
        if (position != null)
        {
          this.m_centerOfGravity = position;
        }
        else
        {
          if (items == null || items.Count <= 0)
            return;
          // Without an end position, the last returned item becomes the center; an empty result
          // leaves the center unchanged.
          this.m_centerOfGravity = new ItemPosition(items.Last<DataPath>());
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      lock (this.SyncRoot)
      {
        if (this.m_bufferInfo != null)
          this.m_bufferInfo.CleanUp();
        this.m_bufferInfo = (BufferInfo) null;
        this.m_bufferConfiguration = (BufferConfiguration) null;
        this.m_centerOfGravity = (ItemPosition) null;
        this.m_requestsQueue.Clear();
        this.m_requestsHistory.Clear();
        // Callbacks that are still pending check this flag and return null results.
        this.m_disposed = true;
      }
      base.Dispose(disposing);
    }

    private bool IsRunning
    {
      get
      {
        lock (this.SyncRoot)
          return this.m_runningOperation != null && !this.m_disposed;
      }
    }

    private void StartFetching()
    {
      this.DequeueQuery(true);
    }

    private void StartPreFetching()
    {
      // Restarting a timer that is already running would delay the tick, so it is left alone.
      if (!this.IsActivePreFetchingRunnable() || this.m_activePreFetchingTimer.IsEnabled)
        return;
      this.m_activePreFetchingTimer.Start();
    }

    private void OnStartPreFetching(object sender, EventArgs e)
    {
      DispatcherTimer dispatcherTimer = (DispatcherTimer) sender;
      // The timer is stopped before work, so each arming gives at most one prefetch.
      dispatcherTimer.Stop();
      if (this.m_disposed)
      {
        dispatcherTimer.Tick -= new EventHandler(this.OnStartPreFetching);
      }
      else
      {
        this.PreFetch();
      }
    }

    private bool IsActivePreFetchingRunnable()
    {
      lock (this.SyncRoot)
        return !this.m_disposed && this.CacheSize > 0 && this.m_centerOfGravity != null && !this.IsRunning;
    }

    /// <summary>
    /// Throws when a second operation is set while one is running; clearing is always allowed.
    /// </summary>
    private void SetRunningOperation(JumpMoveAndFetchAsyncResult asyncResult)
    {
      lock (this.SyncRoot)
      {
        if (asyncResult != null && this.IsRunning)
          throw new InvalidOperationException();
        this.m_runningOperation = asyncResult;
      }
    }

    private void RecordRequest(BufferRequestInfo request)
    {
      if (request == null || this.m_requestsHistory == null || this.m_disposed)
        return;
      BufferInfo bufferInfo = this.GetBufferInfo();
      if (bufferInfo == null)
        return;
      lock (this.SyncRoot)
      {
        int requestsHistoryLength = bufferInfo.RequestsHistoryLength;
        // Oldest entries are dropped from the tail until the new entry fits the configured length.
        while (this.m_requestsHistory.Count >= requestsHistoryLength && this.m_requestsHistory.Count > 0)
          this.m_requestsHistory.RemoveLast();
        this.m_requestsHistory.AddFirst(request);
      }
    }

    private static readonly TimeSpan ActivePreFetchingIdleInterval = TimeSpan.FromMilliseconds(50.0);
    private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
    private static readonly Guid PassivePreFetchingCallId = DataUtils.CreateCallId();
    private static readonly Guid ActivePreFetchingCallId = DataUtils.CreateCallId();

    /// <summary>
    /// Millisecond stopwatch over Environment.TickCount; Start and Stop must alternate, or they
    /// throw.
    /// </summary>
    private class Watch
    {
      // Fields...
      private bool m_running;
      private int m_startValue;

      // Methods...
      internal void Start()
      {
        if (this.m_running)
          throw new InvalidOperationException();
        this.m_running = true;
        this.m_startValue = Environment.TickCount;
      }

      internal TimeSpan Stop()
      {
        if (!this.m_running)
          throw new InvalidOperationException();
        int tickCount = Environment.TickCount;
        this.m_running = false;
        long milliseconds;
        // Handles TickCount wrapping from int.MaxValue to negative values by adding the distance
        // to MaxValue and the distance from MinValue.
        if (tickCount >= this.m_startValue)
        {
          milliseconds = (long) (tickCount - this.m_startValue);
        }
        else
        {
          int num1 = int.MaxValue - this.m_startValue;
          int num2 = tickCount - int.MinValue;
          milliseconds = (long) (num1 + num2);
        }
        return TimeSpan.FromMilliseconds((double) milliseconds);
      }
    }
  }
}
