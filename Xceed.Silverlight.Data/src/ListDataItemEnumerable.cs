/*
 * Wraps a sequence of raw data items together with two counts, InlineCount and TotalCount, that
 * callers read alongside the items. Enumeration passes straight through to the wrapped sequence,
 * so any lazy or version-checked iterator it holds runs only when enumerated.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Xceed.Silverlight.Data
{
  internal class ListDataItemEnumerable : IEnumerable<RawDataItem>
  {
    IEnumerable<RawDataItem> m_dataItems;

    internal ListDataItemEnumerable( IEnumerable<RawDataItem> dataItems, int inlineCount, int totalCount )
    {
      // A null sequence becomes an empty one, so GetEnumerator never has to check for null.
      m_dataItems = dataItems != null ? dataItems : Enumerable.Empty<RawDataItem>();

      this.InlineCount = inlineCount;
      this.TotalCount = totalCount;
    }

    internal int InlineCount
    {
      get;
      private set;
    }

    internal int TotalCount
    {
      get;
      private set;
    }

    internal static ListDataItemEnumerable Empty()
    {
      return ListDataItemEnumerable.Empty( 0 );
    }

    /// <summary>
    /// The result has no items and an InlineCount of 0, but it can still report how many items
    /// exist overall.
    /// </summary>
    internal static ListDataItemEnumerable Empty( int totalCount )
    {
      return new ListDataItemEnumerable( Enumerable.Empty<RawDataItem>(), 0, totalCount );
    }

    #region IEnumerable<RawDataItem> Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    public IEnumerator<RawDataItem> GetEnumerator()
    {
      return m_dataItems.GetEnumerator();
    }

    #endregion
  }
}
