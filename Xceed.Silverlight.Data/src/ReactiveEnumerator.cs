/*
 * Presents a synchronous enumerator over an asynchronous child enumerator by queuing each
 * jump/move/fetch request and each stat query. When the child completes synchronously the caller
 * gets real data at once; otherwise it gets dummy items, dummy positions or dummy stat results.
 * Queued requests go to the child one at a time, either right away or after a throttling delay
 * driven by a DispatcherTimer, and move/fetch operations go before stat queries. Before each send
 * the queue is compacted: operations whose fetches are not needed are dropped, their moves folded
 * into the operations that depend on them, and chained fetches are merged into one request. When
 * an asynchronous result arrives, dummies are paired with real items, later queued operations are
 * rebased onto real positions, and OperationCompleted reports the replacements and deletions;
 * data-source changes are re-raised as data change notifications.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;

namespace Xceed.Silverlight.Data
{
  internal abstract class ReactiveEnumerator<T> : SyncEnumerator<T>, IPendingRequests
  {
    /// <summary>
    /// Raised only when a request that was first answered with dummy items or dummy stat results
    /// completes asynchronously. It carries the real result together with the dummy-to-real
    /// replacements and the dummies to delete.
    /// </summary>
    internal event EventHandler<OperationCompletedEventArgs<T>> OperationCompleted;
    private readonly IAsyncEnumerator<T> m_childEnumerator;
    private readonly INotifyDataSourceChanged m_dataSourceChanged;
    /// <summary>
    /// Pending jump/move/fetch operations; index 0 is the one being sent or in flight. The
    /// optimizers and UpdateQueuedOperations replace the whole list, so it is not readonly.
    /// </summary>
    private List<ReactiveOperationInfo<T>> m_operationsQueue = new List<ReactiveOperationInfo<T>>();
    /// <summary>
    /// Pending stat queries, sent only when m_operationsQueue is empty.
    /// </summary>
    private readonly List<StatOperationInfo> m_statQueries = new List<StatOperationInfo>();
    /// <summary>
    /// Used when throttling gives a delay of at least one millisecond; each tick stops it, so it
    /// fires once per start.
    /// </summary>
    private readonly DispatcherTimer m_processOperationTimer;
    /// <summary>
    /// True from just before a Begin call on the child until the matching completion runs, or until
    /// Begin throws. While it is set no other request is sent, so at most one child request is
    /// outstanding.
    /// </summary>
    private bool m_isProcessingOperation;
    /// <summary>
    /// Set by Dispose; late completions, enqueues, callbacks and data-source notifications check it
    /// and stop.
    /// </summary>
    private bool m_disposed;
    /// <summary>
    /// May be null, in which case requests run without delay.
    /// </summary>
    private readonly ThrottlingHandler m_throttlingHandler;

    /// <summary>
    /// Hooks the child's DataChanged and the optional data-source notifier, and Dispose unhooks
    /// both. dataSourceChanged and throttlingHandler may be null; childEnumerator and
    /// dataItemFactory may not.
    /// </summary>
    protected ReactiveEnumerator(IAsyncEnumerator<T> childEnumerator,
      DataItemFactory<T> dataItemFactory, INotifyDataSourceChanged dataSourceChanged,
      ThrottlingHandler throttlingHandler)
    {
      if (childEnumerator == null)
      {
        throw new ArgumentNullException("childEnumerator");
      }
      if (dataItemFactory == null)
      {
        throw new ArgumentNullException("dataItemFactory");
      }

      m_childEnumerator = childEnumerator;
      ((IDataEnumerator)m_childEnumerator).DataChanged += OnChildDataChanged;
      DataItemFactory = dataItemFactory;
      m_dataSourceChanged = dataSourceChanged;
      if (m_dataSourceChanged != null)
      {
        m_dataSourceChanged.DataSourceChanged += OnDataSourceChanged;
      }
      m_throttlingHandler = throttlingHandler;

      // Created but not started here; HandleEnqueueOperation sets its interval and starts it.
      m_processOperationTimer = new DispatcherTimer();
      m_processOperationTimer.Tick += ProcessOperations;
    }

    internal DataItemFactory<T> DataItemFactory
    {
      get;
      private set;
    }

    private void RaiseOperationCompleted(DataSourceContext context,
      JumpMoveAndFetchResult<T> operationResult, IList<Tuple<T, T>> replacements, IList<T> deletions)
    {
      var operationCompleted = OperationCompleted;
      if (operationCompleted != null)
      {
        operationCompleted(this, new OperationCompletedEventArgs<T>(
          context, operationResult, replacements, deletions));
      }
    }

    private void RaiseOperationCompleted(StatParameters statParameters,
      StatResults dummyResults, StatResults realResults)
    {
      var operationCompleted = OperationCompleted;
      if (operationCompleted != null)
      {
        operationCompleted(this, new OperationCompletedEventArgs<T>(
          statParameters, dummyResults, realResults));
      }
    }

    /// <summary>
    /// Counting isn't offered through this enumerator; both count methods throw.
    /// </summary>
    public override CountResult Count(CountParameters parameters)
    {
      throw new NotSupportedException();
    }

    public override GroupCountResult GroupCount(CountParameters parameters)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The query is enqueued with the context current at call time. If the child answered
    /// synchronously, the real results are returned. Otherwise the factory's dummy results are
    /// returned and stored on the query, so that GetStatValueCompletion can report both the dummy
    /// and the real results once the child replies.
    /// </summary>
    public override StatResults GetStatValues(StatParameters parameters)
    {
      var operationInfo = new StatOperationInfo(parameters, GetCurrentContext());
      StatResults results;

      if (EnqueueOperation(operationInfo))
      {
        results = operationInfo.RealResults;
      }
      else
      {
        results = DataItemFactory.CreateDummyStatResults(parameters);
        operationInfo.DummyResults = results;
      }
      return results;
    }

    public override bool JumpMoveAndFetch(JumpMoveAndFetchParameters parameters, out long? actualMoveCount,
      out ICollection<T> fetchedItems, out SourcePosition endPosition,
      out RelativeOffset endPositionOffset, out EstimateInt64 totalCount)
    {
      CheckMoveAndFetchParameters(parameters.ExpectedMoveCount, parameters.ExpectedFetchCount);

      // Specific behavior regarding beforefirst/afterlast.
      if (HandleOutOfBoundOperation(parameters, out actualMoveCount, out fetchedItems, out endPosition,
        out endPositionOffset, out totalCount))
      {
        return false;
      }

      // The queued operation captures the current context; ProcessOperation may still rewrite its
      // position and counts before sending it.
      var operationInfo = new ReactiveOperationInfo<T>(parameters.SourcePosition,
        parameters.ExpectedMoveCount, parameters.ExpectedFetchCount, parameters.ApproximateMove, GetCurrentContext());
      if (EnqueueOperation(operationInfo))
      {
        actualMoveCount = operationInfo.ActualMoveCount;
        fetchedItems = operationInfo.FetchedItems;
        endPosition = operationInfo.EndPosition;
        endPositionOffset = operationInfo.EndPositionOffset;
        totalCount = operationInfo.TotalCount;
      }
      else
      {
        // Otherwise the caller gets dummies: Math.Abs(ExpectedFetchCount) items cloned from a
        // template taken from the source position, plus a DummyPosition as the end. They are
        // stored on the operation info so MoveAndFetchCompletion can pair them with the real items
        // later. For example, a fetch of -3 gives three dummies, and the end position wraps the
        // third one.
        T templateItem = CreateDummyTemplate(operationInfo.Context, parameters.SourcePosition);
        actualMoveCount = operationInfo.ActualMoveCount ?? parameters.ExpectedMoveCount;
        fetchedItems = CreateDummyItems(templateItem, parameters.ExpectedFetchCount);
        operationInfo.FetchedItems = fetchedItems;
        if (fetchedItems.Count > 0)
        {
          endPosition = new DummyPosition<T>(fetchedItems.Last());
        }
        else
        {
          // With no fetched dummy, the end is the source position shifted by the expected move.
          endPosition = new DummyPosition<T>(parameters.SourcePosition, parameters.ExpectedMoveCount,
            parameters.ApproximateMove);
        }
        operationInfo.EndPosition = endPosition;
      }
      // Result comes from the operation info, which MoveAndFetchCompletion fills in when the child
      // has already answered.
      return operationInfo.Result;
    }

    /// <summary>
    /// Short-circuits moves that cannot leave a boundary: a zero or negative move from
    /// before-first, or a zero or positive move from after-last. For example, from before-first
    /// with a move of -2, nothing moves and nothing is fetched, and the end is the same position at
    /// offset 0 from BeforeFirst. In every other case all outputs are cleared and false is
    /// returned, so the caller queues the operation.
    /// </summary>
    private bool HandleOutOfBoundOperation(JumpMoveAndFetchParameters parameters,
      out long? actualMoveCount, out ICollection<T> fetchedItems, out SourcePosition endPosition,
      out RelativeOffset endPositionOffset, out EstimateInt64 totalCount)
    {
      SourcePosition position = parameters.SourcePosition;
      long expectedMoveCount = parameters.ExpectedMoveCount;
      if ((expectedMoveCount <= 0 && position.IsBeforeFirst) ||
        (expectedMoveCount >= 0 && position.IsAfterLast))
      {
        actualMoveCount = 0;
        fetchedItems = null;
        endPosition = position;
        totalCount = null;
        ReferencePoint referencePoint = position.IsBeforeFirst
          ? ReferencePoint.BeforeFirst
          : ReferencePoint.AfterLast;
        endPositionOffset = new RelativeOffset(0, referencePoint);
        return true;
      }

      actualMoveCount = null;
      fetchedItems = null;
      endPosition = null;
      endPositionOffset = null;
      totalCount = null;
      return false;
    }

    /// <summary>
    /// The flag is raised before Begin and cleared if Begin throws, so a failed send does not block
    /// the queue. A synchronous completion is handled here because GetStatValueCallback ignores it.
    /// The return value tells ProcessOperations whether the query is finished and may leave the
    /// queue.
    /// </summary>
    private bool ProcessOperation(StatOperationInfo statOperationInfo)
    {
      Debug.Assert(!m_isProcessingOperation);
      IAsyncResult result;
      try
      {
        m_isProcessingOperation = true;
        result = m_childEnumerator.BeginGetStatValues(statOperationInfo.Parameters, GetStatValueCallback,
          statOperationInfo);
      }
      catch (Exception)
      {
        m_isProcessingOperation = false;
        throw;
      }

      if (result.IsCompleted && result.CompletedSynchronously)
      {
        GetStatValueCompletion(result);
      }
      return result.IsCompleted;
    }

    /// <summary>
    /// Sends one move/fetch operation after turning its position into one the child can use.
    /// </summary>
    private bool ProcessOperation(ReactiveOperationInfo<T> operationInfo)
    {
      if (operationInfo == null)
      {
        throw new ArgumentNullException("operationInfo");
      }
      Debug.Assert(!m_isProcessingOperation);
      SourcePosition position = operationInfo.SourcePosition;

      bool fromRealPos;
      SourcePosition realPos;
      T item;
      long offset;
      bool approximateOffset;
      Func<T, SourcePosition> addNewPosition;

      // Replace dummy source position with real one if possible,
      // increment (or decrement) expected counts with additionnals dummy items deleted (or added).
      bool resolved = DataUtils.ResolvePosition(operationInfo.SourcePosition, true, out realPos, out item,
        out offset, out approximateOffset, out addNewPosition);
      // When the operation is sent, its resolved base item must be a real item;
      // UpdateQueuedOperations rebases dummies onto real items. Finding a dummy here is treated as
      // an internal error.
      if (resolved)
      {
        if (DataItemFactory.IsDummy(item))
        {
          throw new DataInternalException();
        }
        // When ResolvePosition gives an item but no real position, the position is rebuilt as an
        // ItemPosition on that item.
        fromRealPos = realPos == null;
        if (fromRealPos)
        {
          realPos = new ItemPosition(item);
        }
      }

      // The offset of a dummy position is folded into the move count, and an approximate offset
      // makes the whole move approximate. For example, a position two items past a real item with
      // a move of 3 becomes a move of 5 from that item.
      operationInfo.SourcePosition = GetNewSourcePosition(operationInfo.Context, realPos);
      operationInfo.ExpectedMoveCount += offset;
      operationInfo.ApproximateMove = operationInfo.ApproximateMove || approximateOffset;

      IAsyncResult result;
      try
      {
        m_isProcessingOperation = true;
        result = m_childEnumerator.BeginJumpMoveAndFetch(operationInfo.GetParameters(), MoveAndFetchCallback,
           operationInfo);
      }
      catch (Exception)
      {
        m_isProcessingOperation = false;
        throw;
      }
      // As with stats, a synchronous completion is processed here, and IsCompleted decides whether
      // ProcessOperations keeps going.
      if (result.IsCompleted && result.CompletedSynchronously)
      {
        MoveAndFetchCompletion(result);
      }
      return result.IsCompleted;
    }

    // If the operation is synchronous, don't do anything, the EndXXX will be called
    // after BeginXXX returns, and completion will be processed there.
    private void GetStatValueCallback(IAsyncResult asyncResult)
    {
      // Synchronous completions were already handled in ProcessOperation; handling them here too
      // would process the result twice and remove a second queue entry.
      if (asyncResult.CompletedSynchronously)
      {
        return;
      }
      // Asynchronous path: record the result, then remove the head query, which stayed queued
      // while in flight, and continue with the rest of the queue.
      GetStatValueCompletion(asyncResult);
      DequeueOperation(true);
    }

    /// <summary>
    /// Same pattern as GetStatValueCallback; the finished operation is still at the head of
    /// m_operationsQueue, so DequeueOperation(false) removes it before the queue resumes.
    /// </summary>
    private void MoveAndFetchCallback(IAsyncResult asyncResult)
    {
      if (asyncResult.IsCompleted && asyncResult.CompletedSynchronously)
      {
        return;
      }
      MoveAndFetchCompletion(asyncResult);
      DequeueOperation(false);
    }

    /// <summary>
    /// Stores the real results on the query. Only when dummy results were handed out earlier does
    /// it raise OperationCompleted, with the caller's original parameters. After Dispose the result
    /// is still collected but nothing is raised. The finally block clears the processing flag even
    /// if End throws.
    /// </summary>
    private void GetStatValueCompletion(IAsyncResult asyncResult)
    {
      // This is always called inside a try/finally.
      var operationInfo = (StatOperationInfo)asyncResult.AsyncState;
      try
      {
        operationInfo.RealResults = m_childEnumerator.EndGetStatValues(asyncResult);
        if (m_disposed)
        {
          return;
        }
        if (operationInfo.DummyResults != null)
        {
          RaiseOperationCompleted(operationInfo.InitialParameters, operationInfo.DummyResults,
            operationInfo.RealResults);
        }
      }
      finally
      {
        m_isProcessingOperation = false;
      }
    }

    /// <summary>
    /// Ends the child request and reconciles its result with what the caller was given; the
    /// processing flag is cleared in finally whatever happens.
    /// </summary>
    private void MoveAndFetchCompletion(IAsyncResult asyncResult)
    {
      if (m_disposed)
      {
        return;
      }

      JumpMoveAndFetchResult<T> operationResult = null;
      var operationInfo = (ReactiveOperationInfo<T>)asyncResult.AsyncState;
      var replacements = new List<Tuple<T, T>>();
      var deletions = new List<T>();

      try
      {
        operationResult = m_childEnumerator.EndJumpMoveAndFetch(
          (JumpMoveAndFetchAsyncResult)asyncResult);

        // When FetchedItems is null, no dummies were handed out for this operation, so the real
        // items are simply stored and there is nothing to reconcile or report.
        bool alreadyRaised = operationInfo.FetchedItems == null;
        if (alreadyRaised)
        {
          operationInfo.FetchedItems = operationResult.FetchedItems;
        }
        else
        {
          // Dummies and real items are paired by index, and dummies beyond the real count are
          // deleted. For example, 5 dummies and 3 real items give 3 replacements and delete
          // dummies 3 and 4. The dummy end position is pointed at the real end, and queued
          // operations based on these dummies are rebased.
          List<T> dummyItems = operationInfo.FetchedItems.ToList();
          List<T> realItems = operationResult.FetchedItems != null ?
            operationResult.FetchedItems.ToList() : new List<T>(0);
          var dummyPosition = (DummyPosition<T>)operationInfo.EndPosition;
          dummyPosition.RealPosition = operationResult.EndPositionObject;

          for (int i = 0; i < realItems.Count; i++)
          {
            replacements.Add(new Tuple<T, T>(dummyItems[i], realItems[i]));
          }
          deletions.AddRange(dummyItems.GetRange(realItems.Count, dummyItems.Count - realItems.Count));
          UpdateQueuedOperations(dummyItems, realItems, dummyPosition, operationResult.EndPositionObject, deletions);
        }

        // From here on the info holds the real outcome, so anything that reads it later sees real
        // positions and counts.
        operationInfo.EndPosition = operationResult.EndPositionObject;
        operationInfo.ActualMoveCount = operationResult.ActualMoveCount;
        operationInfo.Result = operationResult.Result;
        operationInfo.EndPositionOffset = operationResult.EndPositionOffset;
        operationInfo.TotalCount = operationResult.TotalCount;

        if (!alreadyRaised)
        {
          RaiseOperationCompleted(operationInfo.Context, operationResult, replacements, deletions);
        }
      }
      finally
      {
        m_isProcessingOperation = false;
      }
    }

    /// <summary>
    /// Context captured for each new request and used to translate data-source changes.
    /// </summary>
    protected abstract DataSourceContext GetCurrentContext();

    // By default, the dummy item is a new instance of T.
    protected virtual T CreateDummyItem(T templateItem)
    {
      return DataItemFactory.CreateInstance(templateItem);
    }

    // By default, compute from the source position
    protected virtual T CreateDummyTemplate(DataSourceContext context, SourcePosition sourcePosition)
    {
      T item;
      SourcePosition realPos;
      long offset;
      bool approximateOffset;
      Func<T, SourcePosition> addNewPosition;
      DataUtils.ResolvePosition(sourcePosition, true, out realPos, out item, out offset,
        out approximateOffset, out addNewPosition);
      // A position that builds a new position from an item has no concrete item to copy, so
      // default(T) is returned and CreateDummyItem receives it.
      if (addNewPosition != null)
      {
        return default(T);
      }
      return item;
    }

    // By default, an item is a dummy of the other if they reference the same item.
    protected virtual bool DummyDependOn(T doesThisDummy, T dependOnThisOne)
    {
      // Used by UpdateQueuedOperations and OptimizeMoveOperations to decide whether a queued
      // operation is based on a given dummy.
      return object.Equals(doesThisDummy, dependOnThisOne);
    }

    // By default we perform all fetches.
    protected virtual bool ShouldPerformFetch(T item)
    {
      // If this returns false for all of an operation's fetched items, OptimizeMoveOperations
      // drops the operation unless a later one depends on one of its dummies.
      return true;
    }

    /// <summary>
    /// Hook applied in ProcessOperation to the resolved position just before sending; by default
    /// the position is unchanged.
    /// </summary>
    protected virtual SourcePosition GetNewSourcePosition(DataSourceContext context, SourcePosition position)
    {
      return position;
    }

    protected override void Dispose(bool disposing)
    {
      // Set first so that completions and callbacks arriving later see it and stop. The queues are
      // cleared without waiting for requests still in flight, and all subscribers to
      // OperationCompleted and HasPendingRequestsChanged are dropped.
      m_disposed = true;
      // Don't care about possibly undone operations and requests in m_operationsQueue.
      m_isProcessingOperation = false;
      m_operationsQueue.Clear();
      m_statQueries.Clear();

      ((IDataEnumerator)m_childEnumerator).DataChanged -= OnChildDataChanged;
      m_childEnumerator.Dispose();

      if (m_dataSourceChanged != null)
      {
        m_dataSourceChanged.DataSourceChanged -= OnDataSourceChanged;
      }

      OperationCompleted = null;
      HasPendingRequestsChanged = null;
      base.Dispose(disposing);
    }

    // Create a collection of dummy based on a single one (based on paging),
    private ICollection<T> CreateDummyItems(T templateItem, int expectedFetchCount)
    {
      // The sign of the fetch count only gives the direction, so its magnitude is the number of
      // dummies. The first dummy is made from the given template and then becomes the template for
      // the rest. For example, a fetch of -3 with template X makes the first dummy from X and the
      // next two from that first dummy.
      int count = Math.Abs(expectedFetchCount);
      var items = new List<T>(count);
      for (int i = 0; i < count; i++)
      {
        T item = CreateDummyItem(templateItem);
        if (i == 0)
        {
          templateItem = item;
        }
        items.Add(item);
      }
      return items;
    }

    // Replace dummy positions (end of operation results, source position of queued operations)
    // by the real one and re-evaluate possible remaining dummy positions.
    private void UpdateQueuedOperations(List<T> dummyItems, List<T> realItems, DummyPosition<T> dummyPosition,
      SourcePosition realPosition, List<T> deletions)
    {
      if (dummyItems == null)
      {
        throw new ArgumentNullException("dummyItems");
      }
      if (deletions == null)
      {
        throw new ArgumentNullException("deletions");
      }
      if (realItems == null)
      {
        realItems = new List<T>(0);
      }

      // Builds a filtered copy of the queue that leaves out operations based on deleted dummies.
      var newOperationsQueue = new List<ReactiveOperationInfo<T>>();

      for (int i = 0; i < m_operationsQueue.Count; i++)
      {
        bool toDelete = false;
        ReactiveOperationInfo<T> operationInfo = m_operationsQueue[i];
        // An operation that starts exactly at the completed operation's dummy end now starts at
        // the real end position.
        if (AreEquivalent(operationInfo.SourcePosition, dummyPosition, false))
        {
          operationInfo.SourcePosition = realPosition;
        }
        else
        {
          SourcePosition realPos;
          T basedItem;
          long offset;
          bool approximateOffset;
          Func<T, SourcePosition> addNewPosition;
          bool resolved = DataUtils.ResolvePosition(operationInfo.SourcePosition, true, out realPos, out basedItem,
            out offset, out approximateOffset, out addNewPosition);
          if (resolved)
          {
            // The operation is based on a dummy that got no real counterpart, so it is dropped.
            // Its own dummies are added to deletions, so later operations in this pass that are
            // based on them are dropped too.
            if(deletions.Any(deleted => DummyDependOn(basedItem, deleted)))
            {
              toDelete = true;
              if (operationInfo.FetchedItems != null)
              {
                // Don't forget to remove the corresponding dummies.
                deletions.AddRange(operationInfo.FetchedItems);
              }
            }
            else
            {
              // Try to update the source position with a real item.
              int resultIndex = -1;
              // Finds which dummy of the completed operation this one is based on; it is rebased
              // only if the real result reached that index.
              for (int j = 0; j < dummyItems.Count; j++)
              {
                if(DummyDependOn(basedItem, dummyItems[j]))
                {
                  resultIndex = j;
                  break;
                }
              }
              if(resultIndex > -1 && resultIndex < realItems.Count)
              {
                // The rebased position keeps the original offset and approximation. A new-position
                // builder is applied to the real item; with zero offset the real item is used
                // directly; otherwise the offset is kept on a DummyPosition over the real item.
                if (addNewPosition != null)
                {
                  realPos = addNewPosition(realItems[resultIndex]);
                  operationInfo.SourcePosition = new DummyPosition<T>(realPos, offset, approximateOffset);
                }
                else if (offset == 0)
                {
                  operationInfo.SourcePosition = new ItemPosition(realItems[resultIndex]);
                }
                else
                {
                  operationInfo.SourcePosition = new DummyPosition<T>(realItems[resultIndex], offset, approximateOffset);
                }
              }
            }
          }
        }
        if (!toDelete)
        {
          newOperationsQueue.Add(operationInfo);
        }
      }

      m_operationsQueue = newOperationsQueue;
    }

    private bool ShouldPerformFetches(ICollection<T> items)
    {
      // A null or empty collection never needs fetching.
      if (items == null || items.Count <= 0)
      {
        return false;
      }
      foreach (T item in items)
      {
        if (ShouldPerformFetch(item))
        {
          return true;
        }
      }
      return false;
    }

    private void ProcessOperations(object sender, EventArgs e)
    {
      var timer = (DispatcherTimer)sender;
      // Stopping the timer makes it fire once per start, so HandleEnqueueOperation can start it
      // again for later requests.
      timer.Stop();

      if (!m_disposed)
      {
        // A request is in flight; its callback's DequeueOperation will continue the queue.
        if (m_isProcessingOperation)
        {
          return;
        }
        ProcessOperations();

        // Ok, was stopped by outside caller, but still there is stuff queued...
        if (!IsQueueEmpty)
        {
          RaiseHasPendingRequestsChanged();
        }
      }
      else
      {
        // After Dispose the handler is detached and nothing is sent.
        timer.Tick -= ProcessOperations;
      }
    }

    /// <summary>
    /// Repeatedly compacts the queue and sends its head until the queue is empty or a request goes
    /// asynchronous. A request that completes is removed; one that does not stays at the head until
    /// its callback dequeues it. Returns whether the last request sent completed, or false when
    /// nothing was sent.
    /// </summary>
    private bool ProcessOperations()
    {
      bool result = false;
      while (true)
      {
        OptimizeOperationsQueue();

        if (IsQueueEmpty)
        {
          break;
        }

        // Prefer processing move and fetch operation over stat
        // since they are the one actually showing data in UI.
        if (m_operationsQueue.Count > 0)
        {
          result = ProcessOperation(m_operationsQueue.First());
          if (!result)
          {
            break;
          }
          m_operationsQueue.RemoveAt(0);
        }
        else
        {
          result = ProcessOperation(m_statQueries.First());
          if (!result)
          {
            break;
          }
          m_statQueries.RemoveAt(0);
        }
      }
      return result;
    }

    // This would prefer to regroup operations if possible, try to send single requests and also
    // re-evaluate operations based on results of previous ones.
    private bool EnqueueOperation(StatOperationInfo statOperationInfo)
    {
      // After Dispose nothing is queued, and false makes the caller return dummy results.
      if (m_disposed)
      {
        return false;
      }

      m_statQueries.Add(statOperationInfo);
      return HandleEnqueueOperation();
    }

    /// <summary>
    /// Same as the stat overload, for move/fetch operations.
    /// </summary>
    private bool EnqueueOperation(ReactiveOperationInfo<T> operationInfo)
    {
      if (m_disposed)
      {
        return false;
      }

      m_operationsQueue.Add(operationInfo);
      return HandleEnqueueOperation();
    }

    private bool HandleEnqueueOperation()
    {
      // If an operation is pending, don't process operation immediatly.
      // If the processing timer is already enabled (whereas IsProcessingOperation maybe falsey),
      // don't process since the timer will call process operation when it times out
      if (m_isProcessingOperation || m_processOperationTimer.IsEnabled)
      {
        return false;
      }

      // Send the requests after an optional time for them to be optimized.
      TimeSpan executionDelay = m_throttlingHandler != null
        ? m_throttlingHandler.RequestExecutionDelay
        : TimeSpan.Zero;
      bool result = false;
      // A delay below one millisecond runs the queue right away, so the caller gets true and real
      // data when the queue drains synchronously. Otherwise the timer is started and false is
      // returned, so the caller uses dummies until the tick sends the request.
      if (executionDelay.TotalMilliseconds < 1)
      {
        result = ProcessOperations();

        // This is the first event to be asynchronously handled, ask for processing timer after "one UI event".
        if (GetQueueCount() == 1)
        {
          RaiseHasPendingRequestsChanged();
        }
      }
      else
      {
        m_processOperationTimer.Interval = executionDelay;
        m_processOperationTimer.Start();
      }
      return result;
    }

    private void DequeueOperation(bool statOperation)
    {
      if (m_disposed)
      {
        return;
      }

      // Called only from asynchronous callbacks, where the finished request is still the head of
      // its queue.
      if (statOperation)
      {
        m_statQueries.RemoveAt(0);
      }
      else
      {
        m_operationsQueue.RemoveAt(0);
      }

      // Continue to process other operations, only asynchronous continuation will stop the processing.
      // Besides, this is like the timer tick.
      ProcessOperations();
      // Pending state is reported as cleared once the queue drains.
      if (IsQueueEmpty)
      {
        RaiseHasPendingRequestsChanged();
      }
    }

    private int GetQueueCount()
    {
      return m_operationsQueue.Count + m_statQueries.Count;
    }

    /// <summary>
    /// Moves are optimized first, so fetch regrouping works on the compacted queue. With fewer than
    /// two move/fetch operations nothing is done.
    /// </summary>
    private void OptimizeOperationsQueue()
    {
      if (m_operationsQueue.Count <= 1)
      {
        return;
      }
      OptimizeMoveOperations();
      OptimizeFetchOperations();
    }

    /// <summary>
    /// Compares positions by what they resolve to, not by reference. Both must agree on whether
    /// they resolve, on offset, on approximation when the offset is not zero, and on the
    /// new-position builder. Then the real positions are compared, or the base items when both
    /// resolved. For example, two separate DummyPositions over the same item with offset 2 are
    /// equivalent.
    /// </summary>
    protected bool AreEquivalent(SourcePosition first, SourcePosition second, bool considerRealPosition)
    {
      if (Equals(first, second))
      {
        return true;
      }
      if (first == null || second == null)
      {
        return false;
      }

      long offset = 0, offset2 = 0;
      bool approximateOffset, approximateOffset2;
      T item, item2;
      SourcePosition realPos = first, realPos2 = second;
      Func<T, SourcePosition> addNewPosition, addNewPosition2;

      bool isDummy = DataUtils.ResolvePosition(first, considerRealPosition, out realPos, out item, out offset,
        out approximateOffset, out addNewPosition);
      bool isDummy2 = DataUtils.ResolvePosition(second, considerRealPosition, out realPos2, out item2, out offset2,
        out approximateOffset2, out addNewPosition2);

      if (isDummy != isDummy2)
      {
        return false;
      }
      if (offset != offset2)
      {
        return false;
      }
      if (offset != 0 && approximateOffset != approximateOffset2)
      {
        return false;
      }
      if(!Equals(addNewPosition, addNewPosition2))
      {
        return false;
      }
      if (!isDummy)
      {
        return Equals(realPos, realPos2);
      }
      return Equals(item, item2);
    }

    private bool IsNeededOperation(ReactiveOperationInfo<T> operation)
    {
      if (operation == null)
      {
        throw new ArgumentNullException("operation");
      }
      // An operation is needed only if it fetches and at least one fetched item passes
      // ShouldPerformFetch; null or empty FetchedItems counts as not needed.
      return operation.ExpectedFetchCount != 0 && ShouldPerformFetches(operation.FetchedItems);
    }

    private void OptimizeMoveOperations()
    {
      if (m_operationsQueue.Count < 2)
      {
        return;
      }
      // Walks the queue from last to first. For each kept operation whose position is based on a
      // dummy, the dependence records hold that dummy, the operation's index and its offset.
      var dependenceInformation = new DependenceInformation<T>();
      var newOperationsQueue = new List<ReactiveOperationInfo<T>>();

      for (int i = m_operationsQueue.Count - 1; i >= 0; i--)
      {
        ReactiveOperationInfo<T> operation = m_operationsQueue[i];
        List<T> fetchedItems = operation.FetchedItems.ToList();

        // Check if operation is necessary (any fetch may be performed).
        bool neededOperation = i == m_operationsQueue.Count - 1 ||
          IsNeededOperation(operation);

        // Simple check, but does not capture e.j.: ...D1...[fetch D1]..D2..[fetch D2].. where D2 is based on [D1 + N].
        SourcePosition realPos;
        T basedItem;
        long offset;
        bool approximateOffset;
        Func<T, SourcePosition> addNewPosition;
        bool resolved = DataUtils.ResolvePosition(operation.SourcePosition, true, out realPos, out basedItem, 
          out offset, out approximateOffset, out addNewPosition);
        bool isBasedOnDummy = resolved && DataItemFactory.IsDummy(basedItem);
        bool basedOnNewPosition = addNewPosition != null;

        // The last operation is always kept. An unneeded earlier one is still kept when a later
        // kept operation has a hard dependence on one of its fetched dummies.
        for (int j = 0; !neededOperation && j < fetchedItems.Count; j++)
        {
          T item = fetchedItems[j];

          // We found a fetched dummy being a base item for another dummy which it's not position is based on a dummy.
          if (dependenceInformation.HaveHardDependenceOn(item, DummyDependOn))
          {
            neededOperation = true;
            break;
          }
        }

        if (neededOperation)
        {
          newOperationsQueue.Add(operation);

          // Only create dependence if our base position is a dummy.
          if (isBasedOnDummy)
          {
            dependenceInformation.AddDependent(basedItem, i, offset, approximateOffset, basedOnNewPosition);
          }
        }

        // For each fetched dummy, the later operations based on it are taken out of the dependence
        // records. They are then either pointed at the dummy, when this operation is kept, or
        // rebased past it, when it is dropped.
        for (int j = 0, count = fetchedItems.Count; j < count; j++)
        {
          // currentIndex is the signed distance of this dummy from the first fetched one; for
          // example, j = 2 with a fetch count of -5 gives -2.
          T item = fetchedItems[j];

          // Current dummy fetched item to process
          int currentIndex = j * DataUtils.GetUnit(operation.ExpectedFetchCount);

          // We won't fix real & realPosition operations since those didn't update/affect itemTree.
          // Update all positions based on current item
          IList<DependentOperationInfo<T>> dependentOperations = new List<DependentOperationInfo<T>>();

          // In case neededOperation is false, we must remove all dependent operation from dependence informations
          // (the fetch being unnecessary, the operation becomes the previous one) and re-evaluate it.
          dependenceInformation.RemoveDependentOperations(item, DummyDependOn, dependentOperations, null);

          foreach (DependentOperationInfo<T> dependentOperationInfo in dependentOperations)
          {
            // The operation stays, so a dependent only has its position rewritten as the dummy
            // plus its recorded offset, and only when it differs.
            if (neededOperation)
            {
              ReactiveOperationInfo<T> dependentOperation = m_operationsQueue[dependentOperationInfo.Index];
              long dependentOffset;
              bool dependentApproximateOffset;
              T dependentBasedItem;
              SourcePosition dependentRealPos;
              Func<T, SourcePosition> dependentAddNewPosition;
              // Change dependent item.
              DataUtils.ResolvePosition(dependentOperation.SourcePosition, true, out dependentRealPos, out dependentBasedItem,
                out dependentOffset, out dependentApproximateOffset, out dependentAddNewPosition);
              if (dependentOperationInfo.Offset != dependentOffset ||
                dependentOperationInfo.ApproximateOffset != dependentApproximateOffset ||
                !object.Equals(item, dependentBasedItem))
              {
                dependentOperation.SourcePosition = new DummyPosition<T>(item, 
                  dependentOperationInfo.Offset, dependentOperationInfo.ApproximateOffset);
              }
              continue;
            }
            // The operation is dropped, so each dependent is rebased to start where this operation
            // started. Its move grows by this operation's move, the dummy's index in the fetch and
            // the dependent's offset. For example, a dropped operation that moves 2 and fetches 3
            // from P, with a dependent at offset 1 from the third dummy, adds 1 + 2 + 2 = 5 to the
            // dependent's move from P.
            bool approximateMoveOffset = false;

            // Check approximation for the base item and move (not for the fetch count since
            // this is absolutly required).
            if (dependentOperationInfo.Offset != 0)
            {
              approximateMoveOffset = dependentOperationInfo.ApproximateOffset;
            }
            if (operation.ExpectedMoveCount != 0)
            {
              approximateMoveOffset = approximateMoveOffset || operation.ApproximateMove;
            }
            // When this operation was itself based on a dummy, the combined offset is recorded
            // against that dummy, so an earlier operation in the walk can resolve it; otherwise
            // the dependent takes this operation's position directly.
            if (isBasedOnDummy)
            {
              approximateMoveOffset = approximateMoveOffset || approximateOffset;
              // Get all dependent operation and re-calculate the move count and approximate move from the stat object.
              dependenceInformation.AddDependent(basedItem, dependentOperationInfo.Index,
                dependentOperationInfo.Offset + currentIndex + offset + operation.ExpectedMoveCount,
                approximateMoveOffset, false);
            }
            else
            {
              ReactiveOperationInfo<T> dependentOperation = m_operationsQueue[dependentOperationInfo.Index];
              dependentOperation.SourcePosition = operation.SourcePosition;
              dependentOperation.ExpectedMoveCount +=
                dependentOperationInfo.Offset + currentIndex + operation.ExpectedMoveCount;
              dependentOperation.ApproximateMove |= approximateMoveOffset;
            }
          }

        }
      }
      // The walk built the queue backwards, so it is reversed to restore the order. Any dependence
      // still recorded after the walk is treated as an internal error.
      newOperationsQueue.Reverse();
      m_operationsQueue = newOperationsQueue;
      if (!dependenceInformation.IsEmpty)
      {
        throw new DataInternalException();
      }
    }

    // Optimize fetch operations by regrouping them when possible.
    private void OptimizeFetchOperations()
    {
      // Are we working on a queue with regrouped fetches?
      bool isOptimized = false;
      // Precomputed unit of all regrouped fetches.
      int unit = 1;
      // Was the move operation an approximation?
      bool approximateMove = false;
      // Absolute min and max row index after move regrouped with any fetch.
      long minIndex = 0, maxIndex = 0;
      // Absolute move count.
      long absoluteMoveCount = 0;
      // Walks from the head while each operation starts at the previous one's end in the same
      // context, and adds the moves into absoluteMoveCount from startPosition. Same-unit fetches
      // are merged when they extend the range at either end; opposite-unit fetches are merged
      // reversed. minIndex and maxIndex are the first and last merged indices in the direction of
      // unit, not numeric bounds.
      var newFetchedItems = new List<T>();
      bool caseMerged = true;
      SourcePosition startPosition = null;
      SourcePosition endPosition = null;
      ReactiveOperationInfo<T> previousOperationInfo = null;
      DataSourceContext context = null;

      while (caseMerged && m_operationsQueue.Count > 0)
      {
        caseMerged = false;
        ReactiveOperationInfo<T> operationInfo = m_operationsQueue.First();
        // The chain breaks when the next operation does not start where the previous one ended, or
        // uses another context.
        if (previousOperationInfo != null && (!AreEquivalent(previousOperationInfo.EndPosition,
          operationInfo.SourcePosition, false) || !object.Equals(previousOperationInfo.Context, operationInfo.Context)))
        {
          break;
        }
        if (startPosition == null)
        {
          startPosition = operationInfo.SourcePosition;
        }
        if (context == null)
        {
          context = operationInfo.Context;
        }

        long moveCount = operationInfo.ExpectedMoveCount;
        int fetchCount = operationInfo.ExpectedFetchCount;
        long absoluteOffset = 0;
        long absoluteMinIndex;
        long absoluteMaxIndex;
        int localUnit = 0;

        // Is this a regroupable move?
        caseMerged = moveCount == 0;

        // Or a regroupable approximate move and some fetches already performed?
        caseMerged = caseMerged || !isOptimized || !operationInfo.ApproximateMove;

        // An approximate move is merged only when it moves nothing or no fetch has been merged
        // yet. A fetch of n items in direction u covers its landing index and n - u indices beyond
        // it, so absoluteOffset is the distance from its first item to its last.
        if (caseMerged && operationInfo.ExpectedFetchCount != 0)
        {
          caseMerged = false;
          localUnit = DataUtils.GetUnit(operationInfo.ExpectedFetchCount);
          absoluteOffset = fetchCount - localUnit;
          // The first fetch sets unit and the range; for example, move 0 and fetch 3 give minIndex
          // 0 and maxIndex 2.
          if (!isOptimized)
          {
            isOptimized = true;
            unit = localUnit;
            newFetchedItems.AddRange(operationInfo.FetchedItems);

            minIndex = absoluteMoveCount + moveCount;
            maxIndex = minIndex + absoluteOffset;
            caseMerged = true;
          }
          else
          {
            absoluteMinIndex = absoluteMoveCount + moveCount;
            absoluteMaxIndex = absoluteMinIndex + absoluteOffset;

            // Same direction: the fetch is merged when it starts right after the range end or ends
            // right before its start. For example, after range 0..2, a move of 1 and a fetch of 2
            // land at 3 = maxIndex + 1 and extend maxIndex to 4.
            if (localUnit == unit)
            {
              if (absoluteMinIndex == maxIndex + unit)
              {
                newFetchedItems.AddRange(operationInfo.FetchedItems);
                maxIndex = absoluteMaxIndex;
                caseMerged = true;
              }
              else if (absoluteMaxIndex == minIndex - unit)
              {
                newFetchedItems.InsertRange(0, operationInfo.FetchedItems);
                minIndex = absoluteMinIndex;
                caseMerged = true;
              }
            }
            else
            {
              // Opposite direction: the items are reversed so the merged list stays in the unit's
              // order. For example, with range 0..2 and unit 1, a move of -3 and a fetch of -2
              // land at -1 = minIndex - 1, cover -1 and -2, and minIndex becomes -2.
              if (absoluteMinIndex == minIndex - unit)
              {
                newFetchedItems.InsertRange(0, operationInfo.FetchedItems.Reverse());
                minIndex = absoluteMaxIndex;
                caseMerged = true;
              }
              else if (absoluteMaxIndex == maxIndex + unit)
              {
                newFetchedItems.AddRange(operationInfo.FetchedItems.Reverse());
                maxIndex = absoluteMinIndex;
                caseMerged = true;
              }
            }
          }
        }
        // A merged operation, including a pure move, advances the running position to where it
        // ended and then leaves the queue.
        if (caseMerged)
        {
          if (moveCount != 0)
          {
            absoluteMoveCount += moveCount;
            approximateMove = approximateMove || operationInfo.ApproximateMove;
          }
          absoluteMoveCount += absoluteOffset;

          endPosition = operationInfo.EndPosition;

          m_operationsQueue.RemoveAt(0);
        }
        previousOperationInfo = operationInfo;
      }

      // Merged fetches become one operation from startPosition that moves to minIndex and fetches
      // (maxIndex - minIndex) + unit items. A move left over after the last fetched item becomes a
      // second, approximate move. For example, the opposite-direction case above gives a move of
      // -2 with a fetch of 5, then a move of -4 back to the final position.
      if (isOptimized)
      {
        var newOperationInfo = new ReactiveOperationInfo<T>(startPosition, minIndex, Convert.ToInt32(maxIndex - minIndex) + unit,
          approximateMove, context);
        newOperationInfo.FetchedItems = newFetchedItems;
        newOperationInfo.EndPosition = new DummyPosition<T>(newFetchedItems.Last());
        m_operationsQueue.Insert(0, newOperationInfo);
        long remainingMove = absoluteMoveCount - maxIndex;
        if (remainingMove != 0)
        {
          var newMoveOperationInfo = new ReactiveOperationInfo<T>(newOperationInfo.EndPosition, remainingMove,
            0, true, context);
          newMoveOperationInfo.FetchedItems = new List<T>();
          newMoveOperationInfo.EndPosition = endPosition;
          m_operationsQueue.Insert(1, newMoveOperationInfo);
        }
      }
      else if(absoluteMoveCount != 0)
      {
        // With no fetch merged, the chained moves collapse into one move from startPosition.
        var newMoveOperationInfo = new ReactiveOperationInfo<T>(startPosition, absoluteMoveCount,
            0, approximateMove, context);
        newMoveOperationInfo.FetchedItems = new List<T>();
        newMoveOperationInfo.EndPosition = endPosition;
        m_operationsQueue.Insert(0, newMoveOperationInfo);
      }
    }

    private void OnChildDataChanged(object sender, DataChangedEventArgs e)
    {
      // Child change notifications are passed through unchanged.
      RaiseDataChanged(e);
    }

    private void OnDataSourceChanged(object sender, DataSourceChangedEventArgs e)
    {
      if (m_disposed)
      {
        return;
      }

      // The child turns one source change into a sequence of changes for the current context, and
      // each is raised in order.
      IList<DataSourceChangedEventArgs> changeSequence =
        ((IDataEnumerator)m_childEnumerator).TransformDataSourceChangedEventArgs(GetCurrentContext(), e);
      foreach (DataSourceChangedEventArgs args in changeSequence)
      {
        OnDataChanged(args);
      }
    }

    private void OnDataChanged(DataSourceChangedEventArgs e)
    {
      if (m_disposed || e == null)
      {
        return;
      }

      if (e.Action == DataSourceChangedAction.Add)
      {
        foreach (var item in e.NewItems.Cast<T>())
        {
          RaiseDataAdd(item);
        }
      }
      else if (e.Action == DataSourceChangedAction.Remove)
      {
        foreach (var item in e.OldItems.Cast<T>())
        {
          RaiseDataRemoved(item);
        }
      }
      else if (e.Action == DataSourceChangedAction.Replace)
      {
        // Replace pairs old and new items by index, so both lists must have the same length.
        if (e.NewItems.Count != e.OldItems.Count)
        {
          throw new ArgumentException(
            "The new item count is different than the old item count.", "e");
        }
        int count = e.NewItems.Count;
        for (int i = 0; i < count; i++)
        {
          var oldItem = (T)e.OldItems[i];
          var newItem = (T)e.NewItems[i];
          RaiseDataReplaced(oldItem, newItem);
        }
      }
      else if (e.Action == DataSourceChangedAction.ItemChanged)
      {
        foreach (ItemChangedDescription itemChanged in e.ItemsChanged)
        {
          ItemChangedInfo info;

          // CollectionViewAdapter uses empty changes to refresh heterogeous collection items,
          // ugly fixed without context.
          if (itemChanged.ChangedProperties.Count == 0)
          {
            info = new ItemChangedInfo(itemChanged.Item);
          }
          else
          {
            var changedProperties = new List<string>();
            var oldValues = new Dictionary<string, object>();

            foreach (PropertyChangedDescription property in
              itemChanged.ChangedProperties)
            {
              string propertyName = property.PropertyName;
              changedProperties.Add(propertyName);
              object oldValue = property.OldValue;
              // A property without a recorded old value is still listed as changed but gets no
              // entry in oldValues.
              if (oldValue != PropertyChangedDescription.UnsetValue)
              {
                oldValues.Add(propertyName, oldValue);
              }
            }

            // The constructor without old values is used when none were recorded.
            info = oldValues.Count > 0
              ? new ItemChangedInfo(itemChanged.Item, changedProperties, oldValues)
              : new ItemChangedInfo(itemChanged.Item, changedProperties);
          }

          RaiseDataItemChanged(info);
        }
      }
      else if (e.Action == DataSourceChangedAction.Reset)
      {
        RaiseDataReset();
      }
      else
      {
        // Any other action is not expected here.
        throw new DataInternalException();
      }
    }

    // IPendingRequest
    public bool HasPendingRequests
    {
      // True while any move/fetch or stat request is queued or in flight.
      get { return !IsQueueEmpty; }
    }

    public event EventHandler HasPendingRequestsChanged;

    private void RaiseHasPendingRequestsChanged()
    {
      var pendingChanged = HasPendingRequestsChanged;
      if (pendingChanged != null)
      {
        pendingChanged(this, EventArgs.Empty);
      }
    }

    private int QueueCount
    {
      get
      {
        return m_operationsQueue.Count + m_statQueries.Count;
      }
    }

    private bool IsQueueEmpty
    {
      get { return QueueCount == 0; }
    }

    /// <summary>
    /// Keeps the caller's stat parameters, which are reported back in OperationCompleted, and a
    /// copy bound to the context captured at enqueue time, which is what is sent to the child; a
    /// null context is rejected.
    /// </summary>
    private class StatOperationInfo
    {
      private readonly StatParameters m_initialParameters;
      private readonly StatParameters m_parameters;

      internal StatOperationInfo(StatParameters parameters, DataSourceContext context)
      {
        if (context == null)
        {
          throw new ArgumentNullException("context");
        }

        m_initialParameters = parameters;
        m_parameters = new StatParameters(parameters.StatFunctions,
          parameters.TargetPath, context);
      }

      internal StatParameters InitialParameters
      {
        get { return m_initialParameters; }
      }

      internal StatParameters Parameters
      {
        get { return m_parameters; }
      }

      /// <summary>
      /// Set only when dummy results were returned to the caller; GetStatValueCompletion raises
      /// OperationCompleted only in that case.
      /// </summary>
      internal StatResults DummyResults { get; set; }

      internal StatResults RealResults { get; set; }
    }
  }
}
