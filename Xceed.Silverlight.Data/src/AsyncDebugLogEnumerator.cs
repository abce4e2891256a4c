/*
 * Wraps a child asynchronous enumerator and writes log entries through a DebugLogManager around
 * its calls, while the inherited AsyncParentEnumerator logic forwards the calls to the child.
 * Begin calls for jump-move-and-fetch, count and group count are logged with their parameters
 * before they are forwarded. The matching End calls log the child's result after it is retrieved.
 * Child DataChanged events are logged before and after they are passed on, and IsFullySynchronized
 * logs both the query and the value read from the child. Stat value calls go through the base
 * class without being logged.
 */
using System;
using System.Text;
using Xceed.Utils.Diagnostics;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// This enumerator may be use to print every call to this provider
  /// </summary>
  class AsyncDebugLogEnumerator<T> : AsyncParentEnumerator<T>
  {
    /// <summary>
    /// Created once in the constructor and tagged with the child enumerator's type name, so log
    /// lines name the wrapped enumerator rather than this wrapper.
    /// </summary>
    private DebugLogManager m_debugLogManager;

    /// <summary>
    /// Chains to the main constructor with an empty delegate as the logger.
    /// </summary>
    public AsyncDebugLogEnumerator( IAsyncEnumerator<T> childEnumerator )
      : this( childEnumerator, delegate { } )
    {
       
    }

    public AsyncDebugLogEnumerator( IAsyncEnumerator<T> childEnumerator, Action<string> logger )
      : base( childEnumerator )
    {
      // The base constructor has already stored the child, so it must be non-null here because its
      // type is read immediately.
      string tagname = ChildEnumerator.GetType().Name;

      // Disable nested logging in children since both parent and child would log the same info
      if ( tagname.StartsWith( "AsyncDebugLogEnumerator", StringComparison.Ordinal ) )
        logger = null;

      // A nested wrapper's type name starts with AsyncDebugLogEnumerator (a generic type's Name
      // carries a suffix such as a backtick and arity, hence StartsWith instead of equality). In
      // that case null is handed to the manager in place of the logger.
      m_debugLogManager = new DebugLogManager( tagname, logger );
    }

    private DebugLogManager LogManager
    {
      get { return m_debugLogManager; }
    }

    public override bool IsFullySynchronized
    {
      get
      {
        LogManager.LogBefore( "IsFullySynchronized" );
        bool result = base.IsFullySynchronized;

        LogManager.LogR( "IsFullySynchronized", result );
        return result;
      }
    }

    /// <summary>
    /// Joins each item's ToString with ", " to form one log argument. Items "a", "b", "c" give "a,
    /// b, c", an empty collection gives an empty string and a null collection gives null.
    /// </summary>
    string SerializeItems( System.Collections.IEnumerable items )
    {
      if ( items == null )
        return null;

      StringBuilder sb = new StringBuilder();

      bool first = true;
      foreach ( object item in items )
      {
        if ( !first )
          sb.Append( ", " );

        sb.Append( item.ToString() );

        first = false;
      }

      return sb.ToString();
    }

    protected override void ChildDataChanged( DataChangedEventArgs args )
    {
      // Logs the event's action and items before the base re-raises it to this wrapper's own
      // subscribers, and logs again once that forwarding has returned.
      LogManager.LogBefore( string.Format(  "DataChanged_event(Action={0}, NewItem={1}, OldItem={2})", args.Action, args.NewItem, args.OldItem ) );

      base.ChildDataChanged( args );

      LogManager.LogBefore( string.Format( "DataChanged_event (Handling unknown) (Action={0}, NewItem={1}, OldItem={2})", args.Action, args.NewItem, args.OldItem ) );
    }

    public override JumpMoveAndFetchResult<T> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult )
    {
      JumpMoveAndFetchResult<T> result = base.EndJumpMoveAndFetch( jumpMoveAndFetchAsyncResult );

      // These defaults appear in the log when the child result carries no end offset or no total
      // count.
      string endPositionOffset = "RefPos=(null)";
      string total = "Total=(null)";

      if ( result.EndPositionOffset != null )
      {
        // Offsets from BeforeFirst are shown as counted from the start, and any other reference
        // point as "end". For example, an exact offset of 5 from BeforeFirst logs as
        // "RefPos=(Val=5(precise), From=start)".
        string reference = ( result.EndPositionOffset.ReferencePosition == ReferencePoint.BeforeFirst ) ? "start" : "end";
        string estimate = ( result.EndPositionOffset.IsEstimate ) ? "approx" : "precise";
        endPositionOffset = string.Format( "RefPos=(Val={0}({1}), From={2})", result.EndPositionOffset.Value, estimate, reference );
      }

      if ( result.TotalCount != null )
      {
        string estimate = ( result.TotalCount.IsEstimate ) ? "approx" : "precise";
        total = string.Format( "Total=(Val={0}({1}))", result.TotalCount.Value, estimate );
      }

      LogManager.LogR( "EndJumpMoveAndFetch", result.Result, result.ActualMoveCount, SerializeItems( result.FetchedItems ), result.EndPositionObject, endPositionOffset, total);

      return result;
    }

    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      // Only the request is logged here; its outcome is logged when the caller ends the operation
      // through EndJumpMoveAndFetch.
      LogManager.LogBefore( "BeginJumpMoveAndFetch", parameters.SourcePosition, parameters.ExpectedMoveCount, parameters.ExpectedFetchCount );
      JumpMoveAndFetchAsyncResult result = base.BeginJumpMoveAndFetch( parameters, userCallback, asyncState );

      return result;
    }

    public override CountResult EndCount( IAsyncResult asyncResult )
    {
      CountResult result = base.EndCount( asyncResult );

      LogManager.LogR( "EndCount", result.Count );

      return result;
    }

    public override IAsyncResult BeginCount( CountParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      LogManager.LogBefore( "BeginCount", parameters );
      IAsyncResult result = base.BeginCount( parameters, userCallback, asyncState );

      return result;
    }

    public override GroupCountResult EndGroupCount( IAsyncResult asyncResult )
    {
      GroupCountResult result = base.EndGroupCount( asyncResult );

      LogManager.LogR( "EndGroupCount", result );

      return result;
    }

    public override IAsyncResult BeginGroupCount( CountParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      LogManager.LogBefore( "BeginGroupCount", parameters );
      IAsyncResult result = base.BeginGroupCount( parameters, userCallback, asyncState );

      return result;
    }
  }
}
