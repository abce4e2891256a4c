#region Usings...

using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

#endregion

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Paging enumerator that turns single-item pages starting from an item into exact sort
  /// positions.
  /// </summary>
  internal class TakePagingEnumerator<T> : FetchPagingEnumerator<T> where T : RawDataItem
  {
    #region Private members...

    private readonly IContextualItemHelper<T> m_itemHelper;

    #endregion

    #region Constructor...

    internal TakePagingEnumerator( IAsyncEnumerator childEnumerator, IContextualItemHelper<T> itemHelper, Func<int> pageSize )
      : base( childEnumerator, pageSize )
    {
      if( itemHelper == null )
        throw new ArgumentNullException( "itemHelper" );

      this.m_itemHelper = itemHelper;
    }

    #endregion

    #region Protected methods...

    protected override Page GetNextPage( DataSourceContext context, SourcePosition sourcePosition,
                                         long moveCount, int moveUnit, int pageSize )
    {
      // Only a page size of exactly -1 or +1 starting on an item position is handled here; every
      // other case uses the base paging.
      if( Math.Abs( pageSize ) == 1 &&
          sourcePosition is ItemPosition )
      {
        // When the page size is -1 or +1, we generate a page
        // containing an item position with the exact starting
        // point, to make the Take virtualization exact and fast.
        StartPosition startPosition = ( moveUnit > 0 ? StartPosition.After : StartPosition.Before );
        // The item must be a RawDataItem of type T, since its sort values are needed to build the
        // position.
        T item = ( (ItemPosition)sourcePosition ).Item as T;

        if( item == null )
          throw new DataInternalException( "The specified ItemPosition must be a RawDataItem instance." );

        // Create the new source position to fetch from the item.
        sourcePosition = SortPosition.Create<T>( context, item, startPosition, this.m_itemHelper );

        // The move is already built into the Before or After start, so the page moves 0 and
        // fetches one item in the direction of moveUnit.
        return new Page( sourcePosition, 0, moveUnit );
      }

      return base.GetNextPage( context, sourcePosition, moveCount, moveUnit, pageSize );
    }

    #endregion
  }
}
