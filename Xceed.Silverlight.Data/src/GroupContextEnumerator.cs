/*
 * After the child enumerator fetches a page of data paths, fills in the per-group extras that the
 * context's GroupContext asks for: item counts, the group's own items, and stat values, all stored
 * on each GroupDataItem. BeginJumpMoveAndFetch chains the base fetch into HandleGroupContexts,
 * which walks the fetched paths one group level at a time through MoveToNextGroup. For each group
 * that needs work, HandleGroupContextsCallback returns a chain of dependent calls whose last step
 * calls it again. Groups are therefore processed one after another until the paths run out and the
 * fetch result is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  internal class GroupContextEnumerator : AsyncParentEnumerator<DataPath>
  {
    internal GroupContextEnumerator( IGroupEnumerator childEnumerator,
      IContextualGroupHelper groupHelper )
      : base( childEnumerator )
    {
      if( groupHelper == null )
        throw new ArgumentNullException( "groupHelper" );

      m_groupHelper = groupHelper;
    }

    #region Overrides

    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters,
      AsyncCallback userCallback, object asyncState )
    {
      var result = new JumpMoveAndFetchAsyncResult( JumpMoveAndFetchCallId, userCallback, asyncState, parameters );

      var context = parameters.Context;
      result.Start(
        ( cb, st ) => this.BaseBeginJumpMoveAndFetch( parameters, cb, st ),
        ( par, iar ) => this.HandleGroupContexts( context, this.BaseEndJumpMoveAndFetch(
          ( JumpMoveAndFetchAsyncResult )iar ) ) );

      return result;
    }

    public override JumpMoveAndFetchResult<DataPath> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult asyncResult )
    {
      AsyncResultsExtensions.ValidateCallEnd( asyncResult, JumpMoveAndFetchCallId );
      return asyncResult.GetCallResult<JumpMoveAndFetchResult<DataPath>>();
    }

    protected override void Dispose( bool disposing )
    {
      m_disposed = true;
      base.Dispose( disposing );
    }

    #endregion

    #region HandleGroupContext methods

    private DependentCallResult HandleGroupContexts( DataSourceContext context,
      JumpMoveAndFetchResult<DataPath> result )
    {
      // After disposal or a null fetch, the chain ends with a null result instead of decorating
      // the groups.
      if( m_disposed || result == null )
        return new DependentCallResult( null );

      if( ( result.FetchedItems == null ) || ( result.FetchedItems.Count == 0 ) )
        return new DependentCallResult( result );

      IEnumerator<DataPath> fetchedItems = ( ( IEnumerable<DataPath> )result.FetchedItems ).GetEnumerator();

      if( !fetchedItems.MoveNext() )
        return new DependentCallResult( null );

      return this.HandleGroupContextsCallback( context, result, fetchedItems, 0 );
    }

    private DependentCallResult HandleGroupContextsCallback( DataSourceContext context,
      JumpMoveAndFetchResult<DataPath> result, IEnumerator<DataPath> fetchedItems, int currentDepth )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      var groupContext = context.GroupContext;
      var groupStatFunctionsSelector = groupContext.GroupStatFunctionsSelector;
      var includeItemsCountChecked = groupContext.IncludeGroupItemsCount;
      var includeItems = groupContext.IncludeGroupItems;

      // When no stats, counts or items are requested, the result passes through untouched.
      if( ( groupStatFunctionsSelector == null ) && ( !includeItemsCountChecked ) && ( !includeItems ) )
        return new DependentCallResult( result );

      IEnumerable<StatFunction> groupStatFunctions;
      DataPath groupPath;

      // Skips groups with nothing to compute: the loop repeats only while item counts and items
      // are both unrequested and the selector gives no stat functions, or an empty set, for this
      // group.
      do
      {
        if( !this.MoveToNextGroup( ref fetchedItems, ref currentDepth ) )
          return new DependentCallResult( result );

        groupPath = fetchedItems.Current.CreateAncestorOrSamePath( currentDepth );

        groupStatFunctions = ( groupStatFunctionsSelector == null )
                               ? null
                               : groupStatFunctionsSelector.GetStatFunctions( groupPath );
      }
      while ( !includeItemsCountChecked && ( ( !includeItems ) && ( ( groupStatFunctions == null ) || ( !groupStatFunctions.Any() ) ) ) );

      // The cast relies on MoveToNextGroup stopping only where the element at currentDepth - 1 is
      // a GroupDataItem.
      var dataItem = ( GroupDataItem )groupPath.LastChild;

      // Holds this group's steps in order: item count, stats, then a step that moves to the next
      // group. Each step's callback advances contextCalls and returns the next step.
      var calls = new List<DependentCallResult>();
      IEnumerator<DependentCallResult> contextCalls = null;
      // Declared before the count step's lambda and assigned afterwards; the lambda reads them
      // only when it runs, after both are set.
      Func<AsyncCallback, object, IAsyncResult> includeItemsCall = null;
      Func<AsyncResult, IAsyncResult, DependentCallResult> includeItemsCallback = null;

      if( includeItemsCountChecked || includeItems )
      {
        calls.Add( new DependentCallResult( null,
          ( cb, st ) => this.GroupEnumerator.BeginGroupItemCount( context, groupPath, cb, st ),
          ( par, iar ) =>
          {
            dataItem.ItemCount = this.GroupEnumerator.EndGroupItemCount( iar );
            // Only an exact, non-estimated count can size the item fetch, so the item step is
            // inserted only in that case; otherwise the chain goes straight on to the next step.
            if( includeItems && ( dataItem.ItemCount != null ) && !dataItem.ItemCount.IsEstimate )
              return new DependentCallResult( null, includeItemsCall, includeItemsCallback );

            contextCalls.MoveNext();
            return contextCalls.Current;
          } ) );
      }

      includeItemsCall = ( cb, st ) =>
      {
        // Convert.ToInt32 throws OverflowException if the count exceeds the Int32 range.
        int itemCount = Convert.ToInt32( dataItem.ItemCount.Value );

        // Starts just before the group's sort position, moves 0 and fetches itemCount items, so
        // the fetch covers that many items from the group's start.
        var position = m_groupHelper.CreateSortPosition( context, groupPath,
          StartPosition.Before );

        var parameters = new JumpMoveAndFetchParameters( position, 0L, itemCount, includeItems: false,
          context: context );

        return GroupEnumerator.BeginGetBaseItems( parameters, cb, st );
      };
      includeItemsCallback = ( par, iar ) =>
      {
        JumpMoveAndFetchResult<DataPath> groupItems =
          this.GroupEnumerator.EndGetBaseItems( ( JumpMoveAndFetchAsyncResult )iar );
        if( m_disposed || groupItems == null )
          dataItem.Items = null;
        else
          dataItem.Items = groupItems.FetchedItems;

        contextCalls.MoveNext();
        return contextCalls.Current;
      };

      if( groupStatFunctions != null )
      {
        var parameters = new StatParameters( groupStatFunctions, groupPath, context );
        calls.Add( new DependentCallResult( null,
          ( cb, st ) => this.BeginGetStatValues( parameters, cb, st ),
          ( par, iar ) =>
          {
            StatResults statResults = this.EndGetStatValues( iar );
            var propertyNames = parameters.StatFunctions.Select( func =>
              func.ResultPropertyName ).ToArray();
            // Keeps one value per property name: after disposal or a null result, a null
            // StatResult is repeated propertyNames.Length times, so three stat functions give
            // three nulls.
            var propertyValues = ( m_disposed || ( statResults == null ) )
                                   ? Enumerable.Repeat( ( StatResult )null, propertyNames.Length )
                                   : statResults.Results;

            dataItem.StatContext = new StatContext( propertyNames, propertyValues );

            contextCalls.MoveNext();
            return contextCalls.Current;
          } ) );
      }

      // Last step: a result completed at once with Guid.Empty exists only to trigger its callback,
      // which re-enters HandleGroupContextsCallback with the same enumerator and depth and
      // continues from this group.
      calls.Add( new DependentCallResult( null,
        ( cb, st ) =>
        {
          AsyncResult result2 = new AsyncResult( Guid.Empty, cb, st );
          result2.StartSync( null );
          return result2;
        },
        ( par, iar ) => this.HandleGroupContextsCallback( context, result, fetchedItems, currentDepth ) ) );

      contextCalls = calls.GetEnumerator();
      contextCalls.MoveNext();

      return contextCalls.Current;
    }

    /// <summary>
    /// Raises the depth by one. If the path is too short there, or that element is not a
    /// GroupDataItem, it moves to the next fetched item and restarts at depth 1. For an item whose
    /// elements are group, group, row, successive calls from depth 0 stop at 1 and then 2, and the
    /// third call moves on to the next item. It returns false when the items run out.
    /// </summary>
    private bool MoveToNextGroup( ref IEnumerator<DataPath> fetchedItems, ref int currentDepth )
    {
      currentDepth = currentDepth + 1;

      var currentItem = fetchedItems.Current;
      while( ( currentDepth > currentItem.Depth ) || !( currentItem[ currentDepth - 1 ] is GroupDataItem ) )
      {
        if( !fetchedItems.MoveNext() )
          return false;

        currentItem = fetchedItems.Current;
        currentDepth = 1;
      }

      return true;
    }

    /// <summary>
    /// Lambdas use this wrapper to reach the inherited fetch; calling the override would start
    /// group-context handling again.
    /// </summary>
    private JumpMoveAndFetchAsyncResult BaseBeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters,
      AsyncCallback userCallback, object asyncState )
    {
      return base.BeginJumpMoveAndFetch( parameters, userCallback, asyncState );
    }

    private JumpMoveAndFetchResult<DataPath> BaseEndJumpMoveAndFetch(
      JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult )
    {
      return base.EndJumpMoveAndFetch( jumpMoveAndFetchAsyncResult );
    }

    private IGroupEnumerator GroupEnumerator
    {
      get
      {
        // The constructor accepts only an IGroupEnumerator child, which this cast relies on.
        return ( IGroupEnumerator )this.ChildEnumerator;
      }
    }

    #endregion

    #region Private fields

    private readonly IContextualGroupHelper m_groupHelper;

    /// <summary>
    /// Checked in callbacks so that work finishing after disposal stores null instead of child
    /// data.
    /// </summary>
    private bool m_disposed;

    private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();

    #endregion
  }
}
