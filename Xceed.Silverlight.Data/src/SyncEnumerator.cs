/*
 * Serves as the base for synchronous data enumerators. Subclasses supply count, group count,
 * statistics and a typed jump-move-and-fetch. The base adds a non-generic fetch overload that
 * calls the typed one and converts its items. Transforming data-source change events is sealed
 * here and always throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
  internal abstract class SyncEnumerator<T> : DataEnumeratorBase, ISyncEnumerator<T>
  {
    public abstract CountResult Count( CountParameters parameters );
    public abstract GroupCountResult GroupCount( CountParameters parameters );
    public abstract StatResults GetStatValues( StatParameters parameters );
    public abstract bool JumpMoveAndFetch( JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out ICollection<T> fetchedItems, out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount );

    /// <summary>
    /// Sealed, so no subclass can supply a transformation, and every call fails.
    /// </summary>
    protected sealed override IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgs( DataSourceContext context, DataSourceChangedEventArgs e )
    {
      throw new NotSupportedException();
    }

    public virtual bool JumpMoveAndFetch( JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out ICollection fetchedItems, out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
    {
      ICollection<T> syncItems;
      // Delegates to the abstract typed overload, so subclasses implement fetching once; all out
      // values except the items pass straight through.
      bool curResult = this.JumpMoveAndFetch( parameters, out actualMoveCount, out syncItems, out endPosition, out endPositionOffset, out totalCount );
      fetchedItems = DataUtils.ConvertToNonGeneric( syncItems );
      return curResult;
    }
  }
}
