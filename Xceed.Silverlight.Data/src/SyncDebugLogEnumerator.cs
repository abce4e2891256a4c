/*
 * Base logging wrapper for synchronous enumerators. Each query and each DataChanged notification
 * from the child is logged before and after the parent class forwards it; the queries are both
 * JumpMoveAndFetch overloads, Count, GroupCount and GetStatValues. The DebugLogManager built in
 * the constructor is named after the child's type and is shared with subclasses through
 * LogManager. FormatFetchedItems condenses fetch results into one short string so log lines stay
 * small.
 */
#region Usings...

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

#endregion

#pragma warning disable 1587, 1591

namespace Xceed.Silverlight.Data
{
  internal class SyncDebugLogEnumerator<T> : SyncParentEnumerator<T>
  {
    #region Private members...

    /// <summary>
    /// Created once per wrapper in the constructor and never replaced.
    /// </summary>
    private DebugLogManager m_debugLogManager;

    #endregion

    #region Constructor...

    /// <summary>
    /// With no logger given, a lambda that discards every message is used.
    /// </summary>
    public SyncDebugLogEnumerator( ISyncEnumerator<T> childEnumerator )
      : this( childEnumerator, s => {} )
    {
    }

    public SyncDebugLogEnumerator( ISyncEnumerator<T> childEnumerator, Action<string> logger )
      : base( childEnumerator )
    {
      string enumeratorTypeName = ChildEnumerator.GetType().Name;

      // When the child is itself a SyncDebugLogEnumerator, its name matches (the generic name
      // SyncDebugLogEnumerator`1 starts with it), and null is passed instead of the logger.
      // Differently named subclasses such as SyncDebugLogDataSourceEnumerator do not match.
      if( enumeratorTypeName.StartsWith( "SyncDebugLogEnumerator", StringComparison.Ordinal ) )
      {
        logger = null;
      }

      this.m_debugLogManager = new DebugLogManager( enumeratorTypeName, logger );
    }

    #endregion

    #region Protected properties...

    protected DebugLogManager LogManager
    {
      get { return this.m_debugLogManager; }
    }

    #endregion

    #region Protected methods...

    protected override void ChildDataChanged( object sender, DataChangedEventArgs e )
    {
      // Loaded items are flattened to pairs, e.g. two tuples give "(a,b)(c,d)"; an empty
      // collection gives an empty string, and a null one gives "(null)".
      string loadedItems = "(null)";

      if( e.LoadedItems != null )
      {
        loadedItems = "";
        foreach( Tuple<object, object> loadedItem in e.LoadedItems )
        {
          loadedItems += String.Format( "({0},{1})", loadedItem.Item1, loadedItem.Item2 );
        }
      }

      LogManager.LogBefore( String.Format( "DataChanged_event(Action={0}, NewItem={1}, OldItem={2}, RemovePosition={3}," +
                                           " NewCurrentPosition={4}, UpdateItems={5}, LoadedItems={6})",
                                           e.Action,
                                           e.NewItem, e.OldItem,
                                           e.RemovePosition, e.NewCurrentPosition,
                                           e.UpdateItems, loadedItems ) );
      // The parent re-raises the event between the two entries; the after-entry repeats the same
      // fields and records that handling is unknown.
      base.ChildDataChanged( sender, e );
      LogManager.LogAfter( String.Format( "DataChanged_event (Handling unknown)" +
                                          " (Action={0}, NewItem={1}, OldItem={2}, RemovePosition={3}," +
                                          " NewCurrentPosition={4}, UpdateItems={5}, LoadedItems={6})",
                                          e.Action,
                                          e.NewItem, e.OldItem,
                                          e.RemovePosition, e.NewCurrentPosition,
                                          e.UpdateItems, loadedItems ) );
    }

    protected string FormatFetchedItems( ICollection fetchedObjects )
    {
      // Null gives Fetch=(null); any count other than one, zero included, gives the count, e.g.
      // FetchCount=3; a single item is written itself.
      if( fetchedObjects == null )
      {
        return "Fetch=(null)";
      }
      if( fetchedObjects.Count != 1 )
      {
        return "FetchCount=" + fetchedObjects.Count;
      }
      return string.Format( "Fetch={0}", fetchedObjects.Cast<object>().First() );
    }

    #endregion

    #region Public methods...

    #region ISynEnumerator implementation...

    public override bool JumpMoveAndFetch( JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out ICollection<T> fetchedItems, out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
    {
      LogManager.LogBefore( "JumpMoveAndFetch",
        parameters.SourcePosition, parameters.ExpectedMoveCount, parameters.ExpectedFetchCount
      );
      // The typed items are converted to a non-generic collection so the same formatter serves
      // both overloads.
      bool result = base.JumpMoveAndFetch( parameters, out actualMoveCount, out fetchedItems,
                                           out endPosition, out endPositionOffset, out totalCount );
      LogManager.LogR( "JumpMoveAndFetch", result,
        actualMoveCount, FormatFetchedItems( fetchedItems.ConvertToNonGeneric() ), endPosition );
      return result;
    }

    public override CountResult Count( CountParameters parameters )
    {
      LogManager.LogBefore( "Count", parameters );
      CountResult result = base.Count( parameters );
      LogManager.LogR( "Count", result, parameters );
      return result;
    }

    public override GroupCountResult GroupCount( CountParameters parameters )
    {
      LogManager.LogBefore( "GroupCount", parameters );
      GroupCountResult result = base.GroupCount( parameters );
      LogManager.LogR( "GroupCount", result, parameters );
      return result;
    }

    public override StatResults GetStatValues( StatParameters parameters )
    {
      LogManager.LogBefore( "GetStatValue", parameters.StatFunctions, parameters.TargetPath );
      StatResults result = base.GetStatValues( parameters );
      LogManager.LogR( "GetStatValue", result, parameters.StatFunctions, parameters.TargetPath );
      return result;
    }

    #endregion

    #region IEnumerable Members

    public override bool JumpMoveAndFetch( JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out ICollection fetchedItems, out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
    {
      LogManager.LogBefore( "JumpMoveAndFetch",
        parameters.SourcePosition, parameters.ExpectedMoveCount, parameters.ExpectedFetchCount
      );
      // This overload already has an untyped collection, so it is formatted directly.
      bool result = base.JumpMoveAndFetch( parameters, out actualMoveCount, out fetchedItems,
                                           out endPosition, out endPositionOffset, out totalCount );
      LogManager.LogR( "JumpMoveAndFetch", result,
        actualMoveCount, FormatFetchedItems( fetchedItems ), endPosition );
      return result;
    }

    #endregion

    #endregion Public methods...
  }
}
