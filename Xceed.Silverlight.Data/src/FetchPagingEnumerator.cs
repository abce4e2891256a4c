/*
 * Serves jump-move-and-fetch requests by splitting them into calls on the base paging enumerator
 * and merging what comes back. BeginJumpMoveAndFetch checks the counts and hands the request to
 * one of three strategies. A unidirectional loop handles a move and fetch that go the same way or
 * where either is zero. A reversed strategy fetches in the move direction and reverses the items.
 * A two-leg strategy combines a move leg with a fetch from the source. Each strategy is a
 * Begin/End pair whose closures share captured counters and chain further calls by returning a
 * DependentCallResult carrying the next step.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Subclasses can override GetNextPage to reposition every page after the first; everything else
  /// builds on the base class's single-page BeginJumpMoveAndFetch.
  /// </summary>
  abstract class FetchPagingEnumerator<T>
    : PagingEnumerator<T>
  {
    /// <summary>
    /// Each operation stamps its async result with its own call id, and the matching End method
    /// passes the same id to ValidateCallEnd before reading the result.
    /// </summary>
    [SuppressMessage("Microsoft.Xceed.DesignRules", "XDR2400:FieldMayBeReadonly", Justification = "This value is lazily initialized.")]
    static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
    [SuppressMessage("Microsoft.Xceed.DesignRules", "XDR2400:FieldMayBeReadonly", Justification = "This value is lazily initialized.")]
    static readonly Guid GetUnidirectionalPagesCallId = DataUtils.CreateCallId();
    [SuppressMessage("Microsoft.Xceed.DesignRules", "XDR2400:FieldMayBeReadonly", Justification = "This value is lazily initialized.")]
    static readonly Guid GetBidirectionalPagesCallId = DataUtils.CreateCallId();
    [SuppressMessage("Microsoft.Xceed.DesignRules", "XDR2400:FieldMayBeReadonly", Justification = "This value is lazily initialized.")]
    static readonly Guid GetBidirectionalReversedPagesCallId = DataUtils.CreateCallId();

    /// <summary>
    /// Set by Dispose; every merge callback checks it and ends its chain with a null result instead
    /// of building one.
    /// </summary>
    private bool m_disposed;

    protected FetchPagingEnumerator(IAsyncEnumerator childEnumerator)
      : base(childEnumerator)
    { }

    protected FetchPagingEnumerator(IAsyncEnumerator childEnumerator, Func<int> pageSize)
      : base(childEnumerator, pageSize)
    { }

    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch(JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state)
    {
      this.CheckMoveAndFetchParameters(parameters.ExpectedMoveCount, parameters.ExpectedFetchCount);

      var asyncResult = new JumpMoveAndFetchAsyncResult(JumpMoveAndFetchCallId, callback, state, parameters);

      // The two tests are exact complements: unidirectional declines only when move and fetch are
      // both nonzero and point in different directions, which is exactly when bidirectional
      // accepts, so one of them starts the call.
      if (!this.HandleUnidirectionalPages(asyncResult, parameters)
          && !this.HandleBidirectionalPages(asyncResult, parameters))
        throw new DataInternalException();

      return asyncResult;
    }

    public override JumpMoveAndFetchResult<T> EndJumpMoveAndFetch(JumpMoveAndFetchAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(JumpMoveAndFetchCallId);
      return asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
    }

    /// <summary>
    /// The default leaves the position unchanged and reports no implicit move. An override can
    /// return a different start for the next page, plus an ImplicitMoveCount of items already
    /// stepped over, which the unidirectional loop deducts from the remaining skip.
    /// </summary>
    protected virtual Page GetNextPage(DataSourceContext context, SourcePosition sourcePosition, long moveCount, int moveUnit, int pageSize)
    {
      return new Page(sourcePosition, moveCount, 0);
    }

    /// <summary>
    /// The flag is set before base disposal so callbacks that complete afterwards stop merging.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      m_disposed = true;
      base.Dispose(disposing);
    }

    /// <summary>
    /// Start of one page request: where it begins, how many units to move explicitly, and how many
    /// items were skipped implicitly to get there.
    /// </summary>
    protected struct Page
    {
      internal readonly SourcePosition SourcePosition;
      internal readonly long MoveCount;
      internal readonly long ImplicitMoveCount;

      internal Page(SourcePosition sourcePosition, long moveCount, long implicitMoveCount)
      {
        if (sourcePosition == null)
          throw new ArgumentNullException("sourcePosition");

        this.SourcePosition = sourcePosition;
        this.MoveCount = moveCount;
        this.ImplicitMoveCount = implicitMoveCount;
      }
    }

    #region Unidirectional execution

    /// <summary>
    /// Fetches page after page from the base enumerator until the skip and take counters reach zero
    /// or a page fails. The getPage and mergePage closures share the captured counters, position
    /// and firstPage flag; mergePage either builds the final result or returns itself with getPage
    /// to request another page.
    /// </summary>
    JumpMoveAndFetchAsyncResult BeginGetUnidirectionalPages(JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state)
    {
      long itemsCountToSkip = parameters.ExpectedMoveCount;
      int itemsCountToTake = parameters.ExpectedFetchCount;
      // Direction of travel: the sign of the move, or of the fetch when there is no move; e.g.
      // move 0 with fetch -4 gives -1.
      int unit = itemsCountToSkip != 0 ? Math.Sign(itemsCountToSkip) : Math.Sign(itemsCountToTake);
      SourcePosition sourcePosition = parameters.SourcePosition;

      var currentItems = new List<T>();
      long? actualMoveCount = null;
      SourcePosition endPosition = null;
      RelativeOffset endPositionOffset = null;
      EstimateInt64 totalItemsCount = null;
      bool firstPage = true;

      Func<AsyncCallback, object, IAsyncResult> getPage = null;
      getPage = (cb, st) =>
      {
        long moveCount = 0;

        // if we're also moving but beginning to skip while at an edge, remove the corresponding move count as we'll add it later on.
        if (itemsCountToSkip != 0 && sourcePosition.IsOutOfBound)
        {
          moveCount = unit;
          itemsCountToSkip -= unit;
        }

        // Items still wanted; e.g. 7 left to skip and 3 to take forward gives 10.
        long queryCount = itemsCountToSkip + itemsCountToTake;

        // A pure skip, or a single-item take from an item position, returns the start item itself
        // first, so one more unit is requested to reach the wanted item.
        if (itemsCountToSkip != 0 && itemsCountToTake == 0
            || (itemsCountToSkip == 0 && itemsCountToTake == unit && sourcePosition is ItemPosition))
        {
          // Add an item as we will need to skip the first item.
          queryCount += unit;
        }

        int fetchCount = this.GetFetchCount(queryCount);

        // Only later pages consult GetNextPage; the first page starts exactly where the caller
        // asked.
        if (!firstPage)
        {
          // Different logic used here in order to support implicit skipping of deleted items.
          var nextPage = this.GetNextPage(parameters.Context, sourcePosition, moveCount, unit, fetchCount);
          sourcePosition = nextPage.SourcePosition;
          moveCount = nextPage.MoveCount;

          if (itemsCountToSkip != 0)
          {
            long implicitMoveCount = nextPage.ImplicitMoveCount;
            if (implicitMoveCount != 0)
            {
              itemsCountToSkip -= implicitMoveCount;

              if (actualMoveCount != null)
                actualMoveCount += implicitMoveCount;
            }
          }
        }

        var mouvementParameters = new JumpMoveAndFetchParameters(sourcePosition, moveCount, fetchCount, parameters.ApproximateMove, parameters.Context);

        // Calls the base implementation directly, so the page request is not dispatched again
        // through this class's strategies.
        return base.BeginJumpMoveAndFetch(mouvementParameters, cb, st);
      };

      Func<AsyncResult, IAsyncResult, DependentCallResult> mergePage = null;
      mergePage = (par, iar) =>
      {
        JumpMoveAndFetchResult<T> moveResult = base.EndJumpMoveAndFetch((JumpMoveAndFetchAsyncResult)iar);

        // A null result or disposal ends the chain with no result.
        if (m_disposed || moveResult == null)
          return new DependentCallResult(null);

        IEnumerable<T> pageItems = moveResult.FetchedItems;

        // Fix moving at the extremities.
        if (firstPage)
        {
          actualMoveCount = moveResult.ActualMoveCount;

          ItemPosition srcItemPosition = moveResult.SourcePosition as ItemPosition;
          if (actualMoveCount == 0 && itemsCountToSkip != 0 && srcItemPosition != null)
          {
            if (pageItems != null && pageItems.Any()
              && !object.Equals(srcItemPosition.Item, pageItems.First()))
            {
              actualMoveCount = moveResult.GetFetchUnit();
              itemsCountToSkip -= Math.Sign(itemsCountToSkip);
            }
            else if (pageItems == null && moveResult.EndPositionObject.IsOutOfBound)
              actualMoveCount = moveResult.GetFetchUnit();
          }
        }

        // We only take the latest estimated total count.
        if (moveResult.TotalCount != null)
          totalItemsCount = moveResult.TotalCount;
        else if (totalItemsCount != null)
          totalItemsCount = totalItemsCount.ToEstimate();

        // Add fetched items to results
        if (pageItems != null)
        {
          // On a successful page the last item is the end position the next page restarts from, so
          // it is held back from the skip count here; e.g. 4 items with Result true count as 3.
          int count = pageItems.Count() - (moveResult.Result ? 1 : 0);
          count = Math.Max(0, count);

          // Skipping consumes at most the counted items; e.g. 3 counted with 7 still to skip skips
          // 3 and leaves 4. actualMoveCount grows only once the first page has set it.
          int itemsToSkip = Convert.ToInt32(Math.Min(count, Math.Abs(itemsCountToSkip)));
          if (itemsToSkip > 0)
          {
            long itemCountToSkipUnit = itemsToSkip * unit;

            // If the first item is fetched, count it.
            if (actualMoveCount != null)
              actualMoveCount += itemCountToSkipUnit;

            pageItems = pageItems.Skip(itemsToSkip);
            itemsCountToSkip -= itemCountToSkipUnit;
          }

          // Taking starts only once the skip is exhausted, which can happen partway through this
          // page.
          if (itemsCountToSkip == 0 && pageItems.Any())
          {
            // Skip the first record if it's a repeat from last page.
            if (!firstPage
                && sourcePosition is ItemPosition
                && object.Equals(pageItems.First(), ((ItemPosition)sourcePosition).Item))
              pageItems = pageItems.Skip(1);

            int itemsToTake = Math.Max(0, Math.Min(pageItems.Count(), Math.Abs(itemsCountToTake)));

            if (itemsToTake > 0)
            {
              currentItems.AddRange(pageItems.Take(itemsToTake));
              pageItems = pageItems.Skip(itemsToTake);
              itemsCountToTake -= itemsToTake * unit;
            }
          }
        }

        // The loop stops when the base could not fill the page or when nothing is left to skip or
        // take.
        bool result = moveResult.Result;
        bool skipMoveAndFetchDone = itemsCountToSkip == 0 && itemsCountToTake == 0;

        if (!result || skipMoveAndFetchDone)
        {
          endPosition = moveResult.EndPositionObject;
          endPositionOffset = moveResult.EndPositionOffset;

          // Items fetched beyond what was needed put the base end position past the real end, so
          // it is moved back to the last kept item.
          if (skipMoveAndFetchDone)
          {
            // Make sure that we return an item if we've reached the the end of the source trying to move.
            // But only do this if we haven't reached the last item.
            bool hasReachedMoveEdge = pageItems != null && pageItems.Any();
            // Here the base failed at an edge, but items were collected and none were left over.
            // The request still counts as satisfied, with the end pulled back one unit to the last
            // kept item.
            bool willSkipMoveAndFetchDone = !result && pageItems != null && currentItems.Count > 0 && !hasReachedMoveEdge;

            // If next page returned at least one result or it has been skipped because it wasn't expected to return anything.
            if (hasReachedMoveEdge || willSkipMoveAndFetchDone)
            {
              result = true;

              T item;
              int remainingCount;
              // E.g. with unit 1, 3 kept and 2 left over, the end becomes the third kept item and
              // the offset moves back 2. With nothing kept, the first leftover is the end, so one
              // fewer is counted.
              if (currentItems.Count > 0)
              {
                item = currentItems.Last();
                remainingCount = willSkipMoveAndFetchDone ? unit : pageItems.Count() * unit;
              }
              else
              {
                item = pageItems.First();

                remainingCount = willSkipMoveAndFetchDone ? unit : (pageItems.Count() - 1) * unit;
              }

              endPosition = new ItemPosition(item);

              // Offsets counted from BeforeFirst shrink by remainingCount while those counted from
              // AfterLast grow, both moving the end back toward the source whatever the sign of
              // unit.
              if (endPositionOffset != null)
              {
                if (endPositionOffset.ReferencePosition == ReferencePoint.BeforeFirst)
                  endPositionOffset -= remainingCount;
                else
                  endPositionOffset += remainingCount;
              }
            }
          }

          // Collected items are returned on success or when any were gathered; otherwise the item
          // list is null.
          ICollection<T> finalResult = result || currentItems.Count > 0 ? currentItems : null;
          return new DependentCallResult(new JumpMoveAndFetchResult<T>((JumpMoveAndFetchAsyncResult)par, actualMoveCount, finalResult, result, endPosition, endPositionOffset, totalItemsCount));
        }

        // Not done: the next page starts from this page's end position.
        sourcePosition = moveResult.EndPositionObject;
        firstPage = false;

        return new DependentCallResult(null, getPage, mergePage);
      };

      var asyncResult = new JumpMoveAndFetchAsyncResult(GetUnidirectionalPagesCallId, callback, state, parameters);
      asyncResult.Start(getPage, mergePage);

      return asyncResult;
    }

    /// <summary>
    /// Wraps the finished result so it completes the outer call started by
    /// HandleUnidirectionalPages.
    /// </summary>
    DependentCallResult EndGetUnidirectionalPages(JumpMoveAndFetchAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(GetUnidirectionalPagesCallId);
      var result = asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
      return new DependentCallResult(result);
    }

    /// <summary>
    /// Accepts requests where move and fetch do not point in different directions (either may be
    /// zero) and runs the unidirectional loop as the single step of the caller's async result.
    /// </summary>
    bool HandleUnidirectionalPages(JumpMoveAndFetchAsyncResult asyncResult, JumpMoveAndFetchParameters parameters)
    {
      long itemsCountToSkip = parameters.ExpectedMoveCount;
      int itemsCountToTake = parameters.ExpectedFetchCount;

      if (itemsCountToSkip != 0 && itemsCountToTake != 0 && DataUtils.IsQueryingForward(itemsCountToSkip, itemsCountToTake) != DataUtils.IsQueryingForward(0, itemsCountToTake))
        return false;

      Func<AsyncCallback, object, IAsyncResult> getPage = (cb, st) =>
      {
        return this.BeginGetUnidirectionalPages(parameters, cb, st);
      };

      Func<AsyncResult, IAsyncResult, DependentCallResult> mergePage = (par, iar) =>
      {
        return this.EndGetUnidirectionalPages((JumpMoveAndFetchAsyncResult)iar);
      };

      asyncResult.Start(getPage, mergePage);

      return true;
    }

    #endregion

    #region Bidirectionnal execution

    /// <summary>
    /// Handles a move one way with a fetch the other way in two legs. E.g. for move 1 and fetch -5,
    /// the first leg moves 1 and fetches -1 back over that move. The second leg fetches 1 + -5 = -4
    /// from the original source, and the items of both legs are concatenated in that order.
    /// </summary>
    JumpMoveAndFetchAsyncResult BeginGetBidirectionalPages(JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state)
    {
      long itemsCountToSkip = parameters.ExpectedMoveCount;
      int itemsCountToTake = parameters.ExpectedFetchCount;

      Func<AsyncCallback, object, IAsyncResult> getNextPage = (cb, st) =>
      {
        // This leg goes through this class's own dispatch, so it may itself run the reversed or
        // unidirectional strategy.
        var movementParameters = new JumpMoveAndFetchParameters(parameters.SourcePosition, itemsCountToSkip, Convert.ToInt32(-itemsCountToSkip), parameters.ApproximateMove, parameters.Context); // inverse

        return this.BeginJumpMoveAndFetch(movementParameters, cb, st);
      };

      Func<AsyncResult, IAsyncResult, DependentCallResult> mergePage = (par, iar) =>
      {
        JumpMoveAndFetchResult<T> moveResult = EndJumpMoveAndFetch((JumpMoveAndFetchAsyncResult)iar);

        if (m_disposed || moveResult == null)
          return new DependentCallResult(null);

        // If the first leg fails, the second is not attempted and the first leg's values are
        // returned unchanged.
        if (!moveResult.Result)
        {
          // No need to get the second JumpMoveAndFetch, we cannot go backward.
          return new DependentCallResult(new JumpMoveAndFetchResult<T>((JumpMoveAndFetchAsyncResult)par, moveResult.ActualMoveCount, moveResult.FetchedItems, moveResult.Result, moveResult.EndPositionObject, moveResult.EndPositionOffset, moveResult.TotalCount));
        }

        Func<AsyncCallback, object, IAsyncResult> getPreviousPage = (cb, st) =>
        {
          var movementParameters = new JumpMoveAndFetchParameters(parameters.SourcePosition, 0, Convert.ToInt32(itemsCountToSkip + itemsCountToTake), parameters.ApproximateMove, parameters.Context);

          return this.BeginJumpMoveAndFetch(movementParameters, cb, st);
        };

        Func<AsyncResult, IAsyncResult, DependentCallResult> mergePage2 = (p, ar) =>
        {
          JumpMoveAndFetchResult<T> moveResult2 = EndJumpMoveAndFetch((JumpMoveAndFetchAsyncResult)ar);

          if (m_disposed || moveResult2 == null)
            return new DependentCallResult(null);

          var items = new List<T>(moveResult.FetchedItems);

          if (moveResult2.FetchedItems != null)
            items.AddRange(moveResult2.FetchedItems);

          // The move count comes from the first leg; success, end position, offset and total come
          // from the second.
          var finalResult = new JumpMoveAndFetchResult<T>((JumpMoveAndFetchAsyncResult)p, moveResult.ActualMoveCount, items, moveResult2.Result, moveResult2.EndPositionObject, moveResult2.EndPositionOffset, moveResult2.TotalCount);
          return new DependentCallResult(finalResult);
        };

        return new DependentCallResult(null, getPreviousPage, mergePage2);
      };

      var asyncResult = new JumpMoveAndFetchAsyncResult(GetBidirectionalPagesCallId, callback, state, parameters);
      asyncResult.Start(getNextPage, mergePage);

      return asyncResult;
    }

    DependentCallResult EndGetBidirectionalPages(JumpMoveAndFetchAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(GetBidirectionalPagesCallId);
      JumpMoveAndFetchResult<T> result = asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
      return new DependentCallResult(result);
    }

    /// <summary>
    /// Accepts only moves and fetches in opposite directions; it prefers the reversed strategy and
    /// falls back to the two-leg one.
    /// </summary>
    bool HandleBidirectionalPages(JumpMoveAndFetchAsyncResult asyncResult, JumpMoveAndFetchParameters parameters)
    {
      long itemsCountToSkip = parameters.ExpectedMoveCount;
      int itemsCountToTake = parameters.ExpectedFetchCount;

      if (!(itemsCountToSkip != 0 && itemsCountToTake != 0 && DataUtils.IsQueryingForward(itemsCountToSkip, itemsCountToTake) != DataUtils.IsQueryingForward(0, itemsCountToTake)))
        return false;

      if (this.HandleBidirectionalReversedPages(asyncResult, parameters))
        return true;

      Func<AsyncCallback, object, IAsyncResult> getPage = (cb, st) =>
      {
        return this.BeginGetBidirectionalPages(parameters, cb, st);
      };

      Func<AsyncResult, IAsyncResult, DependentCallResult> mergePage = (par, iar) =>
      {
        return this.EndGetBidirectionalPages((JumpMoveAndFetchAsyncResult)iar);
      };

      asyncResult.Start(getPage, mergePage);

      return true;
    }

    #endregion

    #region Bidirectionnal reversed execution

    /// <summary>
    /// Turns a move with an opposite fetch into one fetch in the move direction whose items are
    /// then reversed. E.g. move 5 with fetch -3, taking DataUtils.GetUnit(5) as 1, becomes move 3
    /// with fetch 3, and the fetched items are returned in reverse order.
    /// </summary>
    JumpMoveAndFetchAsyncResult BeginGetBidirectionalReversedPages(JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state)
    {
      long itemsCountToSkip = parameters.ExpectedMoveCount;
      int itemsCountToTake = parameters.ExpectedFetchCount;
      SourcePosition sourcePosition = parameters.SourcePosition;

      itemsCountToSkip += itemsCountToTake + DataUtils.GetUnit(itemsCountToSkip);
      itemsCountToTake = -itemsCountToTake; // inverse

      bool failFromStart = false;
      SourcePosition endPosition = null;
      RelativeOffset endPositionOffset = null;

      // When the adjusted move is zero at an edge, e.g. move 2 and fetch -3 from out of bounds,
      // the reversed fetch of 3 is split into a one-unit move and a fetch of 2. The result is then
      // reported as failed, with the end left at the source.
      if (itemsCountToSkip == 0 && sourcePosition.IsOutOfBound)
      {
        failFromStart = true;
        endPosition = sourcePosition;
        endPositionOffset = new RelativeOffset(0, sourcePosition.IsBeforeFirst ? ReferencePoint.BeforeFirst : ReferencePoint.AfterLast);

        int unit = DataUtils.GetUnit(itemsCountToTake);
        itemsCountToSkip = unit;
        itemsCountToTake = itemsCountToTake - unit;
      }

      Func<AsyncCallback, object, IAsyncResult> getNextPage = (cb, st) =>
      {
        var movementParameters = new JumpMoveAndFetchParameters(sourcePosition, itemsCountToSkip, itemsCountToTake, parameters.ApproximateMove, parameters.Context);

        return this.BeginJumpMoveAndFetch(movementParameters, cb, st);
      };

      Func<AsyncResult, IAsyncResult, DependentCallResult> mergePage = (par, iar) =>
      {
        JumpMoveAndFetchResult<T> moveResult = EndJumpMoveAndFetch((JumpMoveAndFetchAsyncResult)iar);

        if (m_disposed || moveResult == null)
          return new DependentCallResult(null);

        // failFromStart forces a failed result even when items come back.
        bool result = !failFromStart && moveResult.Result;
        long? actualMoveCount = moveResult.ActualMoveCount;
        ICollection<T> fetchedItems = moveResult.FetchedItems;
        EstimateInt64 totalCount = moveResult.TotalCount;
        if (moveResult.Result)
        {
          // Inverse results.
          var inversedItems = new List<T>(fetchedItems.Reverse());
          fetchedItems = inversedItems;
          if (actualMoveCount != null)
            actualMoveCount += moveResult.GetFetchDisplacement();

          if (!failFromStart)
          {
            endPosition = moveResult.EndPositionObject;
            endPositionOffset = moveResult.EndPositionOffset;

            // The base end is the far end of the forward fetch, but the real end is the first
            // fetched item, now last. The offset is moved back by count - 1 units, e.g. 3 items of
            // unit 1 shift it 2 toward the source.
            if (inversedItems.Count > 1)
            {
              endPosition = new ItemPosition(inversedItems.Last());
              if (endPositionOffset != null)
              {
                long offset = -(inversedItems.Count - 1) * moveResult.GetFetchUnit();
                if (endPositionOffset.ReferencePosition == ReferencePoint.BeforeFirst)
                  endPositionOffset += offset;
                else
                  endPositionOffset -= offset;
              }
            }
          }
        }
        else
        {
          // Applies the same one-unit correction as the unidirectional first page, then counts
          // each fetched item as one unit of movement.
          if (actualMoveCount != null)
          {
            ItemPosition srcItemPosition = moveResult.SourcePosition as ItemPosition;
            if (actualMoveCount == 0 && srcItemPosition != null
                && ((fetchedItems != null && fetchedItems.Any() && !object.Equals(srcItemPosition.Item, fetchedItems.First()))
                  || (fetchedItems == null && moveResult.EndPositionObject.IsOutOfBound)))
              actualMoveCount = moveResult.GetFetchUnit();

            if (fetchedItems != null)
              actualMoveCount += fetchedItems.Count() * moveResult.GetFetchUnit();
          }

          // Restore expected end position.
          if (moveResult.ExpectedFetchCount > 0)
          {
            endPosition = SourcePosition.AfterLast;
            endPositionOffset = new RelativeOffset(0, ReferencePoint.AfterLast);
          }
          else
          {
            endPosition = SourcePosition.BeforeFirst;
            endPositionOffset = new RelativeOffset(0, ReferencePoint.BeforeFirst);
          }

          fetchedItems = null;
        }

        return new DependentCallResult(new JumpMoveAndFetchResult<T>((JumpMoveAndFetchAsyncResult)par, actualMoveCount, fetchedItems, result, endPosition, endPositionOffset, totalCount));
      };

      var asyncResult = new JumpMoveAndFetchAsyncResult(GetBidirectionalReversedPagesCallId, callback, state, parameters);
      asyncResult.Start(getNextPage, mergePage);

      return asyncResult;
    }

    /// <summary>
    /// Wraps the finished result so it completes the outer call started by
    /// HandleBidirectionalReversedPages.
    /// </summary>
    DependentCallResult EndGetBidirectionalReversedPages(JumpMoveAndFetchAsyncResult asyncResult)
    {
      asyncResult.ValidateCallEnd(GetBidirectionalReversedPagesCallId);
      JumpMoveAndFetchResult<T> result = asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
      return new DependentCallResult(result);
    }

    /// <summary>
    /// Uses the reversed strategy only when the move covers at least |fetch| - 1, e.g. move 5 with
    /// fetch -3 but not move 1 with fetch -5.
    /// </summary>
    bool HandleBidirectionalReversedPages(JumpMoveAndFetchAsyncResult asyncResult, JumpMoveAndFetchParameters parameters)
    {
      long itemsCountToSkip = parameters.ExpectedMoveCount;
      int itemsCountToTake = parameters.ExpectedFetchCount;

      bool balanced = itemsCountToSkip != 0 && itemsCountToTake != 0 && DataUtils.IsQueryingForward(itemsCountToSkip, itemsCountToTake) != DataUtils.IsQueryingForward(0, itemsCountToTake);
      bool hasEnoughUnidirectionalItemsToRequest = Math.Abs(itemsCountToSkip) >= Math.Abs(itemsCountToTake) - 1;

      if (!balanced || !hasEnoughUnidirectionalItemsToRequest)
        return false;

      Func<AsyncCallback, object, IAsyncResult> getPage = (cb, st) =>
      {
        return this.BeginGetBidirectionalReversedPages(parameters, cb, st);
      };

      Func<AsyncResult, IAsyncResult, DependentCallResult> mergePage = (par, iar) =>
      {
        return this.EndGetBidirectionalReversedPages((JumpMoveAndFetchAsyncResult)iar);
      };

      asyncResult.Start(getPage, mergePage);

      return true;
    }

    #endregion

  }
}
