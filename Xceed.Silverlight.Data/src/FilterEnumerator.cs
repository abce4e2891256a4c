using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  internal sealed class FilterEnumerator<T> : AsyncParentEnumerator<T> where T : RawDataItem
  {
    #region Constants

    /// <summary>
    /// Upper limit on how many items one step of a filtered move fetches from the child.
    /// </summary>
    private const int MaximumMoveCount = 1000;

    #endregion //Constants

    #region Variables

    private readonly DataSourceProvider m_dataSourceProvider;
    private readonly IContextualConvertHelper<object, T> m_convertHelper;
    //We need to protect the DataSourceChanged method using this so an exception isn't thrown when we try to add handlers to the event after we have been disposed
    private bool m_disposed;

    #endregion //Variables

    #region Call Ids

    private static readonly Guid CountCallId = DataUtils.CreateCallId();
    private static readonly Guid GroupCountCallId = DataUtils.CreateCallId();
    private static readonly Guid StatCallId = DataUtils.CreateCallId();
    private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
    private static readonly Guid GetFilteredItemsCallId = DataUtils.CreateCallId();
    private static readonly Guid MoveAndFetchCallId = DataUtils.CreateCallId();
    private static readonly Guid FetchItemsCallId = DataUtils.CreateCallId();

    #endregion //Call Ids

    #region Constructors

    internal FilterEnumerator(IAsyncEnumerator childEnumerator, DataSourceProvider dataSourceProvider, IContextualConvertHelper<object, T> convertHelper)
      : base(childEnumerator)
    {
      if(dataSourceProvider == null)
        throw new ArgumentNullException("dataSourceProvider");
      if(convertHelper == null)
        throw new ArgumentNullException("convertHelper");

      m_dataSourceProvider = dataSourceProvider;
      m_convertHelper = convertHelper;
    }

    #endregion //Constructors

    #region Count Methods

    public override IAsyncResult BeginCount(CountParameters parameters, AsyncCallback userCallback, object asyncState)
    {
      CountParameters newParameters;

      Predicate<T> predicate;
      DataSourceContext dataSourceContext = this.GetNewContext(parameters.Context, out predicate);

      bool isLocalFilteringEnabled = predicate != null;
      // Local filtering removes items the source counted, so the source's count is for the wider
      // set. It is marked as an estimate and not adjusted.
      if(isLocalFilteringEnabled)
        newParameters = new CountParameters(parameters.StartPosition, parameters.TargetGroup, dataSourceContext);
      else
        newParameters = parameters;

      AsyncResult asyncResult = new AsyncResult(CountCallId, userCallback, asyncState);
      asyncResult.Start((callback, state) => base.BeginCount(newParameters, callback, state), (par, iar) =>
      {
        CountResult result = base.EndCount(iar);

        //If there is no local filtering to do, just return the results
        if(!isLocalFilteringEnabled)
          return new DependentCallResult(result);

        //We could have been disposed while executing this call
        if(this.m_disposed || result == null)
          return new DependentCallResult(null);

        return new DependentCallResult(new CountResult(result.Count.ToEstimate()));
      });

      return asyncResult;
    }

    public override CountResult EndCount(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(FilterEnumerator<T>.CountCallId);
      return asyncResult.GetCallResult<CountResult>();
    }

    #endregion //Count Methods

    #region JumpMoveAndFetch Methods

    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch(JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState)
    {
      this.CheckMoveAndFetchParameters(parameters.ExpectedMoveCount, parameters.ExpectedFetchCount);

      Predicate<T> predicate;
      DataSourceContext dataSourceContext = this.GetNewContext(parameters.Context, out predicate);

      JumpMoveAndFetchAsyncResult asyncResult = new JumpMoveAndFetchAsyncResult(JumpMoveAndFetchCallId, userCallback, asyncState, parameters);

      // With a local predicate, the filtered path is taken with a context that has the local parts
      // removed. Otherwise the call goes straight to the child.
      if(predicate != null)
      {
        JumpMoveAndFetchParameters newParameters = parameters.CreateWithNewContext(dataSourceContext);
        asyncResult.Start((callback, state) => this.BeginGetFilteredItems(newParameters, predicate, callback, state),
          (par,iar) => new DependentCallResult(this.EndGetFilteredItems(iar)));
      }
      else
        asyncResult.Start((callback, state) => base.BeginJumpMoveAndFetch(parameters, callback, state),
          (par,iar) => new DependentCallResult(base.EndJumpMoveAndFetch((JumpMoveAndFetchAsyncResult)iar)));

      return asyncResult;
    }

    public override JumpMoveAndFetchResult<T> EndJumpMoveAndFetch(JumpMoveAndFetchAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(FilterEnumerator<T>.JumpMoveAndFetchCallId);
      return asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
    }

    #endregion JumpMoveAndFetch Methods

    #region GroupCount Methods

    public override IAsyncResult BeginGroupCount(CountParameters parameters, AsyncCallback userCallback, object asyncState)
    {
      CountParameters newParameters;

      Predicate<T> predicate;
      DataSourceContext dataSourceContext = this.GetNewContext(parameters.Context, out predicate);

      bool isLocalFilteringEnabled = predicate != null;
      if(isLocalFilteringEnabled)
        newParameters = new CountParameters(parameters.StartPosition, parameters.TargetGroup, dataSourceContext);
      else
        newParameters = parameters;

      AsyncResult asyncResult = new AsyncResult(FilterEnumerator<T>.GroupCountCallId, userCallback, asyncState);
      asyncResult.Start((callback, state) => base.BeginGroupCount(newParameters, callback, state), (par, iar) =>
      {
        GroupCountResult result = base.EndGroupCount(iar);

        //If there is no local filtering to do, just return the results
        if(!isLocalFilteringEnabled)
          return new DependentCallResult(result);

        //We could have been disposed while executing this call
        if(this.m_disposed || result == null)
          return new DependentCallResult(null);

        // Each group count is marked as an estimate for the same reason as the total count.
        List<EstimateInt64> groupCounts = result.GroupCounts.Select(count => count.ToEstimate()).ToList();
        return new DependentCallResult(new GroupCountResult(groupCounts));
      });

      return asyncResult;
    }

    public override GroupCountResult EndGroupCount(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(FilterEnumerator<T>.GroupCountCallId);
      return asyncResult.GetCallResult<GroupCountResult>();
    }

    #endregion //GroupCount Methods

    #region GetStatValues Methods

    public override IAsyncResult BeginGetStatValues(StatParameters parameters, AsyncCallback userCallback, object asyncState)
    {
      StatParameters newParameters;

      Predicate<T> predicate;
      DataSourceContext dataSourceContext = this.GetNewContext(parameters.Context, out predicate);

      bool isLocalFilteringEnabled = predicate != null;
      if(isLocalFilteringEnabled)
        newParameters = new StatParameters(parameters.StatFunctions, parameters.TargetPath, dataSourceContext);
      else
        newParameters = parameters;

      AsyncResult asyncResult = new AsyncResult(FilterEnumerator<T>.StatCallId, userCallback, asyncState);
      asyncResult.Start((callback, state) => base.BeginGetStatValues(newParameters, callback, state), (par, iar) =>
      {
        StatResults result = base.EndGetStatValues(iar);

        //If there is no local filtering to do, just return the results
        if(!isLocalFilteringEnabled)
          return new DependentCallResult(result);

        //We could have been disposed while executing this call
        if(this.m_disposed || result == null)
          return new DependentCallResult(null);

        // Null stat results stay null. The others are marked as estimates because they were
        // computed over unfiltered data.
        List<StatResult> statResults = result.Results.Select(statResult =>
        {
          if(statResult == null)
            return null;

          return statResult.ToEstimate();
        }).ToList();
        return new DependentCallResult(new StatResults(statResults));
      });

      return asyncResult;
    }

    public override StatResults EndGetStatValues(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(FilterEnumerator<T>.StatCallId);
      return asyncResult.GetCallResult<StatResults>();
    }

    #endregion //GetStatValues Methods

    #region Events Methods

    protected override IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgs(DataSourceContext context, DataSourceChangedEventArgs e)
    {
      if(context == null)
        throw new ArgumentNullException("context");
      if(e == null)
        throw new ArgumentNullException("e");

      // The lock keeps the disposed check and the transformation from running while Dispose runs
      // on another thread. Once disposed, no events are passed on.
      lock(this.SyncRoot)
      {
        if(this.m_disposed)
        {
          //Just return an empty set
          return Enumerable.Empty<DataSourceChangedEventArgs>();
        }

        Predicate<T> predicate;
        DataSourceContext dataSourceContext = this.GetNewContext(context, out predicate);

        // The child transforms the event against the reduced context, and then the local predicate
        // drops items that do not belong in the filtered view.
        IEnumerable<DataSourceChangedEventArgs> events = base.TransformDataSourceChangedEventArgs(dataSourceContext, e);

        if(predicate == null)
          return events;

        List<DataSourceChangedEventArgs> newEvents = new List<DataSourceChangedEventArgs>();
        foreach(DataSourceChangedEventArgs newEvent in events)
        {
          // An action that is not listed here throws, so any new action must be handled here.
          switch(newEvent.Action)
          {
            case DataSourceChangedAction.Add:
              newEvents.AddRange(this.TransformDataSourceChangedEventArgsItemsAdded(newEvent, predicate));
              break;

            case DataSourceChangedAction.Remove:
              newEvents.AddRange(this.TransformDataSourceChangedEventArgsItemsRemoved(newEvent, predicate));
              break;

            // ItemChanged events are not filtered by the predicate, so an item that stops matching
            // still raises its change event.
            case DataSourceChangedAction.ItemChanged:
              newEvents.AddRange(this.TransformDataSourceChangedEventArgsItemsChanged(newEvent));
              break;

            case DataSourceChangedAction.Replace:
              newEvents.AddRange(this.TransformDataSourceChangedEventArgsItemsReplaced(newEvent, predicate));
              break;

            case DataSourceChangedAction.Reset:
              newEvents.Add(newEvent);
              break;

            default:
              throw new NotSupportedException();
          }
        }

        return newEvents;
      }
    }

    #endregion //Events Methods

    #region Dispose

    protected override void Dispose(bool disposing)
    {
      // The flag is set before the base disposes, so that pending callbacks and event transforms
      // stop using this instance.
      this.m_disposed = true;

      base.Dispose(disposing);
    }

    #endregion //Dispose

    #region Private Methods

    private static Predicate<T> GetPredicate(FilterExpressionBase filterExpression, DataSourceProvider dataSourceProvider)
    {
      if(filterExpression == null)
        throw new ArgumentNullException("filterExpression");
      if(dataSourceProvider == null)
        throw new ArgumentNullException("dataSourceProvider");

      PredicateBuilder builder = new PredicateBuilder(filterExpression);
      Func<object, bool> predicate = builder.ToPredicate<object>(dataSourceProvider.ElementType, dataSourceProvider.GetElementMemberType);

      return item  => predicate(item);
    }

    private static Predicate<T> GetPredicate(Predicate<object> predicate, DataSourceContext context, IContextualConvertHelper<object,T> convertHelper)
    {
      if(predicate == null)
        throw new ArgumentNullException("predicate");
      if(convertHelper == null)
        throw new ArgumentNullException("convertHelper");

      // The source's items must be converted back to the original type before the predicate runs.
      // The same context is used for the conversion.
      return item =>
      {
        //The item stream returns items of the requested type, but the provided predicate is based on the original type
        //so we need to convert back
        object obj = convertHelper.ConvertBack(context, item);
        return predicate(obj);
      };
    }

    private static Predicate<T> Combine(Predicate<T> predicateA, Predicate<T> predicateB)
    {
      if(predicateA == null)
        throw new ArgumentNullException("predicateA");
      if(predicateB == null)
        throw new ArgumentNullException("predicateB");

      return item => predicateA(item) && predicateB(item);
    }

    /// <summary>
    /// Splits the filter context into the parts the source can evaluate and the parts it cannot.
    /// The parts it cannot evaluate become a local predicate, and when both parts are local they
    /// are combined with AND. predicate is null only when the source handles everything, and then
    /// the original context is returned unchanged.
    /// </summary>
    private DataSourceContext GetNewContext(DataSourceContext context, out Predicate<T> predicate)
    {
      predicate = null;

      //The given context must not be null
      if(context == null)
        throw new ArgumentNullException("context");
      DataSourceFilterContext dataSourceFilterContext = context.FilterContext;

      //Do we want to filter by the filter expression?
      bool canFilterByExpression = m_dataSourceProvider.CanFilterBy(dataSourceFilterContext.FilterExpression);
      if(!canFilterByExpression)
        predicate = FilterEnumerator<T>.GetPredicate(dataSourceFilterContext.FilterExpression, m_dataSourceProvider);

      //Do we want to filter by the filter?
      bool canFilterByFilter = m_dataSourceProvider.CanFilterBy(dataSourceFilterContext.Filter);
      if(!canFilterByFilter)
      {
        Predicate<T> currentFilterPredicate = FilterEnumerator<T>.GetPredicate(dataSourceFilterContext.Filter, context, m_convertHelper);
        if(predicate != null)
          predicate = FilterEnumerator<T>.Combine(currentFilterPredicate, predicate);
        else
          predicate = currentFilterPredicate;
      }

      if(canFilterByExpression && canFilterByFilter)
        return context;

      DataSourceFilterContext newFilterContext;
      // Each part the source cannot handle is removed from the context passed downstream, so that
      // it is not applied twice and the source never receives a filter it does not support.
      if(!canFilterByExpression && !canFilterByFilter)
        newFilterContext = new DataSourceFilterContext(null, null);
      else if(!canFilterByExpression)
        newFilterContext = new DataSourceFilterContext(dataSourceFilterContext.Filter, null);
      else
        newFilterContext = new DataSourceFilterContext(null, dataSourceFilterContext.FilterExpression);

      return new DataSourceContext(context.GroupContext, context.SortContext, newFilterContext, context.PrimaryKeys);
    }

    private JumpMoveAndFetchAsyncResult BeginGetFilteredItems(JumpMoveAndFetchParameters parameters, Predicate<T> predicate, AsyncCallback callback, object state)
    {
      if(predicate == null)
        throw new ArgumentNullException("predicate");

      JumpMoveAndFetchAsyncResult asyncResult = new JumpMoveAndFetchAsyncResult(FilterEnumerator<T>.GetFilteredItemsCallId, callback, state, parameters);

      // A move toward an edge the position is already past cannot progress. It ends at once with
      // zero moves and no items, and reports that edge as offset 0.
      if((parameters.ExpectedMoveCount <= 0L && parameters.SourcePosition.IsBeforeFirst) || (parameters.ExpectedMoveCount >= 0L && parameters.SourcePosition.IsAfterLast))
      {
        RelativeOffset endOffset;
        if(parameters.SourcePosition.IsBeforeFirst)
          endOffset = new RelativeOffset(0, ReferencePoint.BeforeFirst);
        else
          endOffset = new RelativeOffset(0, ReferencePoint.AfterLast);

        asyncResult.StartSync(new JumpMoveAndFetchResult<T>(asyncResult, 0L, null, false, parameters.SourcePosition, endOffset, null));
      }
      else if(parameters.ExpectedMoveCount == 0)
      {
        asyncResult.Start(
          (cb, st) => BeginFetchItems(parameters, predicate, cb, st),
          (par, iar) => new DependentCallResult(EndFetchItems(iar)));
      }
      else
      {
        asyncResult.Start(
          (cb, st) => BeginMoveAndFetch(parameters, predicate, cb, st),
          (par, iar) => new DependentCallResult(EndMoveAndFetch(iar)));
      }

      return asyncResult;
    }

    private JumpMoveAndFetchResult<T> EndGetFilteredItems(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(FilterEnumerator<T>.GetFilteredItemsCallId);
      return asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
    }

    /// <summary>
    /// Makes a filtered move in a loop of fetches. Each step fetches a block in the move direction,
    /// counts how many items pass the filter, and repeats until the requested number of matching
    /// items has been moved past. Then it does the requested fetch from the position reached.
    /// </summary>
    private JumpMoveAndFetchAsyncResult BeginMoveAndFetch(JumpMoveAndFetchParameters parameters, Predicate<T> predicate, AsyncCallback callback, object state)
    {
      // Local variables set from initial parameters
      JumpMoveAndFetchAsyncResult asyncResult = new JumpMoveAndFetchAsyncResult(FilterEnumerator<T>.MoveAndFetchCallId, callback, state, parameters);
      long expectedMoveCount = parameters.ExpectedMoveCount;
      int expectedFetchCount = parameters.ExpectedFetchCount;

      // as time passes goes towards 0, ( never crossing or changing its sign, always remaining finite )
      long remainingMoveCount = Math.Abs(expectedMoveCount);
      // 1 if moving forward, -1 if moving backward
      int moveDirection = DataUtils.GetUnit(expectedMoveCount);

      bool approximativeMove = parameters.ApproximateMove;
      SourcePosition startPosition = parameters.SourcePosition;
      DataSourceContext context = parameters.Context;

      bool firstOperation = true;

      Func<AsyncCallback, object, IAsyncResult> beginFetchItems = (cb, st) =>
      {
        int fetchCount = expectedFetchCount;
        // A fetch count of zero would fetch nothing. One item is fetched in the move direction to
        // find out whether the final position holds a matching item. endFetchItems then reports an
        // empty list, or null on failure, as the caller asked for no items.
        if(fetchCount == 0)
          fetchCount = moveDirection;

        JumpMoveAndFetchParameters newParameters = new JumpMoveAndFetchParameters(startPosition, 0, fetchCount, false, context);
        return this.BeginFetchItems(newParameters, predicate, cb, st);
      };

      Func<AsyncResult, IAsyncResult, DependentCallResult> endFetchItems = (par, iar) =>
      {
        JumpMoveAndFetchResult<T> result = this.EndFetchItems(iar);

        //We could have been disposed while executing this call
        if(this.m_disposed || result == null)
          return new DependentCallResult(null);

        ICollection<T> finalFetchedItems;
        if(expectedFetchCount == 0)
        {
          if(result.Result)
            finalFetchedItems = new List<T>(0);
          else
            finalFetchedItems = null;
        }
        else
          finalFetchedItems = result.FetchedItems;

        return new DependentCallResult(new JumpMoveAndFetchResult<T>(asyncResult, expectedMoveCount, finalFetchedItems, result.Result,
          result.EndPositionObject, result.EndPositionOffset, result.TotalCount));
      };

      Func<AsyncCallback, object, IAsyncResult> beginMoveMore = (cb, st) =>
      {
        long moveCount;
        int fetchCount;

        // With an approximate move the whole move is passed down unfiltered in one step, so the
        // move count is not exact with respect to the filter.
        if(approximativeMove)
        {
          moveCount = expectedMoveCount;
          fetchCount = 0;
          remainingMoveCount = 0;
        }
        else
        {
          if(startPosition.IsOutOfBound)
          {
            // if on starting position we moved on an out of bound position, this one was counted
            // but add the last elements until reaching remaining move count. Move count was correct
            // if there are as many item in the collection as we needed to reach the correct position
            moveCount = moveDirection;
            remainingMoveCount--;
          }
          // if we are not on the last movement request, gets as much items as requested
          else if(firstOperation)
            moveCount = 0;
          else
            moveCount = moveDirection;
          // Each step fetches one more item than the moves still owed, since the first fetched
          // item is where the step starts, clamped to between 1 and MaximumMoveCount and signed by
          // direction. Example: 2500 moves owed gives a fetch of 1000, and 3 owed gives 4.
          fetchCount = (int) ( Math.Max(1, Math.Min(remainingMoveCount + 1, MaximumMoveCount)) ) * moveDirection;
        }
        JumpMoveAndFetchParameters newParameters = new JumpMoveAndFetchParameters(startPosition, moveCount, fetchCount, false, context);
        return this.BeginFetchItems(newParameters, predicate, cb, st);
      };

      Func<AsyncResult, IAsyncResult, DependentCallResult> endMoveMore = null;
      endMoveMore = (par, iar) =>
      {
        JumpMoveAndFetchResult<T> result = this.EndFetchItems(iar);

        //We could have been disposed while executing this call
        if(this.m_disposed || result == null)
          return new DependentCallResult(null);

        firstOperation = false;

        // Only items that pass the predicate come back from the fetch, so each one counts as one
        // filtered move. The last item is not counted when the fetch succeeded, because the next
        // step starts on it.
        if(result.FetchedItems != null)
        {
          long itemsCount = result.FetchedItems.Count;
          if(itemsCount > 0 && result.Result)
            itemsCount--;
          remainingMoveCount -= itemsCount;
        }
        else if(remainingMoveCount > 0 && result.SourcePosition != result.EndPositionObject)
          remainingMoveCount--;

        if(result.Result == false)
        {
          // if no items were found, stops. Returns the difference between the goal and what was got.
          long jumpMoveCount = ( Math.Abs(expectedMoveCount) - remainingMoveCount ) * moveDirection;
          return new DependentCallResult(new JumpMoveAndFetchResult<T>(asyncResult, jumpMoveCount, null, result.Result, result.EndPositionObject,
            result.EndPositionOffset, result.TotalCount.ToEstimate()));
        }

        // The next step starts from where this fetch ended. It must be set before the next step's
        // parameters are built.
        startPosition = result.EndPositionObject;
        // if move operation is done, fetch next items
        if(remainingMoveCount == 0)
          return new DependentCallResult(null, beginFetchItems, endFetchItems);

        return new DependentCallResult(null, beginMoveMore, endMoveMore);
      };

      asyncResult.Start(beginMoveMore, endMoveMore);

      return asyncResult;
    }

    private JumpMoveAndFetchResult<T> EndMoveAndFetch(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(FilterEnumerator<T>.MoveAndFetchCallId);
      return asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
    }

    /// <summary>
    /// Keeps fetching from the child and throwing away items that fail the predicate, until the
    /// requested number of matching items is collected or the child reports an edge. Only the first
    /// request carries the caller's move. Later requests move one row past the previous end and ask
    /// only for the shortfall.
    /// </summary>
    private JumpMoveAndFetchAsyncResult BeginFetchItems(JumpMoveAndFetchParameters parameters, Predicate<T> predicate, AsyncCallback callback, object state)
    {
      JumpMoveAndFetchAsyncResult asyncResult = new JumpMoveAndFetchAsyncResult(FilterEnumerator<T>.FetchItemsCallId, callback, state, parameters);

      // values needed to be kept intact during operation, once callback has been called
      long initialMoveCount = parameters.ExpectedMoveCount;

      // values handeled by iteration
      int remainingFetchCount = Math.Abs(parameters.ExpectedFetchCount);
      // -1 if fetch backward
      int fetchDirection = DataUtils.GetUnit(parameters.ExpectedFetchCount);
      SourcePosition startPosition = parameters.SourcePosition;
      DataSourceContext context = parameters.Context;

      bool firstOperation = true;
      long? actualMoveCount = null;
      List<T> fetchedItems = new List<T>();
      Func<AsyncCallback, object, IAsyncResult> getMore = (cb, st) =>
      {
        long moveCount;

        if(firstOperation)
          moveCount = initialMoveCount;
        else
          // After the first operation, for each iteration we move only one row, until we reach the edge of source
          moveCount = fetchDirection;

        // we fetch as many iterations from the source one by one, as there were planned
        int fetchCount = remainingFetchCount * fetchDirection;

        JumpMoveAndFetchParameters newParameters = new JumpMoveAndFetchParameters(startPosition, moveCount, fetchCount, false, context);
        return base.BeginJumpMoveAndFetch(newParameters, cb, st);
      };

      Func<AsyncResult, IAsyncResult, DependentCallResult> retrieveItems = null;
      retrieveItems = (par, iar) =>
      {
        JumpMoveAndFetchResult<T> iterResult = base.EndJumpMoveAndFetch((JumpMoveAndFetchAsyncResult) iar);

        //We could have been disposed while executing this call
        if(this.m_disposed || iterResult == null)
          return new DependentCallResult(null);

        if(firstOperation)
        {
          // Only the first request includes the caller's move, so only its ActualMoveCount is
          // kept.
          actualMoveCount = iterResult.ActualMoveCount;
          firstOperation = false;
        }

        if(iterResult.FetchedItems != null)
        {
          T[] newItems = iterResult.FetchedItems.ToArray();

          //If there is a predicate, then we must filter out items that don't match
          if(predicate != null)
            newItems = newItems.Where(item => predicate(item)).ToArray();

          //at this point, we should have only fetchCount or fewer elements
          fetchedItems.AddRange(newItems);
          // Only matching items count toward the fetch, so a block with few matches leads to
          // further requests.
          remainingFetchCount -= newItems.Length;
        }

        if(!iterResult.Result)
        {
          // returns how many item could actually be moved for source stream automaton. iterate result holds
          // the move count, but the final move action was done with a SourcePosition out of bound. Move count provided
          // is used to count the number of processed item, not the distance with the inital position. This value 
          // is needed to have available informations about item count in subsequent calls.
          return new DependentCallResult(new JumpMoveAndFetchResult<T>(asyncResult, actualMoveCount, ((fetchedItems.Count == 0) ? null : fetchedItems), iterResult.Result,
            iterResult.EndPositionObject, iterResult.EndPositionOffset, iterResult.TotalCount.ToEstimate()));
        }

        if(remainingFetchCount == 0)
        {
          // The end offset and total count are estimates, because items were filtered out locally
          // and not counted by the source.
          return new DependentCallResult(new JumpMoveAndFetchResult<T>(asyncResult, actualMoveCount, fetchedItems, iterResult.Result,
            iterResult.EndPositionObject, iterResult.EndPositionOffset.ToEstimate(), iterResult.TotalCount.ToEstimate()));
        }

        startPosition = iterResult.EndPositionObject;

        return new DependentCallResult(null, getMore, retrieveItems);
      };

      asyncResult.Start(getMore, retrieveItems);

      return asyncResult;
    }

    private JumpMoveAndFetchResult<T> EndFetchItems(IAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(FilterEnumerator<T>.FetchItemsCallId);
      return asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
    }

    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsAdded(DataSourceChangedEventArgs e, Predicate<T> predicate)
    {
      if(e.NewItems == null || e.NewItems.Count == 0)
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      //If there is no predicate, all items are valid
      if(predicate == null)
        return new[] {e};

      List<DataSourceChangedEventArgs> eventArgs = new List<DataSourceChangedEventArgs>(1);

      //Make an array of the new items that match
      List<object> matchingNewItems = new List<object>(e.NewItems.Cast<T>().Where(item => predicate(item)).Select(item => (object) item).ToList());

      //If all the new items match, just return the event as is
      if(matchingNewItems.Count == e.NewItems.Count)
        eventArgs.Add(e);
      else
      {
        //Only some items match, create a new event just for them.  If none match, return no event
        if(matchingNewItems.Count > 0)
          eventArgs.Add(new DataSourceChangedEventArgs(DataSourceChangedAction.Add, matchingNewItems, null));
      }

      return eventArgs;
    }

    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsRemoved(DataSourceChangedEventArgs e, Predicate<T> predicate)
    {
      if(e.OldItems == null || e.OldItems.Count == 0)
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      //If there is no predicate, all items are valid
      if(predicate == null)
        return new[] {e};

      List<DataSourceChangedEventArgs> eventArgs = new List<DataSourceChangedEventArgs>(1);

      //Make an array of the old items that match
      List<object> matchingOldItems = new List<object>(e.OldItems.Cast<T>().Where(item => predicate(item)).Select(item => (object) item).ToList());

      //If all the old items match, just return the event as is
      if(matchingOldItems.Count == e.OldItems.Count)
        eventArgs.Add(e);
      else
      {
        //Only some items match, create a new event just for them.  If none match, return no event
        if(matchingOldItems.Count > 0)
          eventArgs.Add(new DataSourceChangedEventArgs(DataSourceChangedAction.Remove, null, matchingOldItems));
      }

      return eventArgs;
    }

    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsReplaced(DataSourceChangedEventArgs e, Predicate<T> predicate)
    {
      // OldItems and NewItems are expected to be non-null, paired by index and of equal length,
      // because items are read at the same index from both lists.
      if(e.OldItems.Count == 0)
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      //If there is no predicate, all items are valid
      if(predicate == null)
        return new[] {e};

      List<DataSourceChangedEventArgs> eventArgs = new List<DataSourceChangedEventArgs>();
      List<object> matchingNewItems = new List<object>();
      List<object> matchingOldItems = new List<object>();
      List<object> nonMatchingOldItems = new List<object>();
      List<object> nonMatchingNewItems = new List<object>();

      //First, go through each item to see what matched before the replace and what matches now
      int itemCount = e.NewItems.Count;
      // Per pair: both match gives a Replace, only the old one matching gives a Remove, and only
      // the new one matching gives an Add. A pair where neither matches was never visible and
      // produces nothing.
      for(int i = 0; i < itemCount; i++)
      {
        T oldItem = (T) e.OldItems[i];
        T newItem = (T) e.NewItems[i];

        bool oldItemValid = true;
        bool newItemValid = true;

        if(predicate != null)
        {
          oldItemValid = predicate(oldItem);
          newItemValid = predicate(newItem);
        }

        //Did the old and new item match the predicate
        if(oldItemValid && newItemValid != false)
        {
          matchingOldItems.Add(oldItem);
          matchingNewItems.Add(newItem);
        }
        //Did the old item match, but the new one doesn't (delete old item)
        else if(oldItemValid)
          nonMatchingOldItems.Add(oldItem);
        //Did the old item not match, but the new one does (add new item)
        else if(newItemValid)
          nonMatchingNewItems.Add(newItem);
      }

      //If all the old items and new items replaced match, just return the event
      if(matchingOldItems.Count == itemCount)
        eventArgs.Add(e);
      else
      {
        //Otherwise, break-up the replaces into adds, removes and replaces between matching
        if(matchingOldItems.Count > 0)
          eventArgs.Add(new DataSourceChangedEventArgs(DataSourceChangedAction.Replace, matchingNewItems, matchingOldItems));

        if(nonMatchingNewItems.Count > 0)
          eventArgs.Add(new DataSourceChangedEventArgs(DataSourceChangedAction.Add, nonMatchingNewItems, null));

        if(nonMatchingOldItems.Count > 0)
          eventArgs.Add(new DataSourceChangedEventArgs(DataSourceChangedAction.Remove, null, nonMatchingOldItems));
      }

      return eventArgs;
    }

    private IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgsItemsChanged(DataSourceChangedEventArgs e)
    {
      if(e.ItemsChanged == null || e.ItemsChanged.Count == 0)
        return Enumerable.Empty<DataSourceChangedEventArgs>();

      return new[] {e};
    }

    #endregion //Private Methods
  }
}
