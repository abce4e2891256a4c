/*
 * Returns the selected range that contains a data path, scanning from the last entry so the latest
 * match in list order wins; returns null when no range matches.
 */
namespace Xceed.Silverlight.ListBox
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Xceed.Silverlight.Data;

  internal static class SelectionHelper
  {
    internal static SelectionRange FindSelectionRangeForPath( IDataSourceWrapperHelper dataHelper, DataPath dataPath, IList<SelectionRange> selectedRanges )
    {
      for( int i = selectedRanges.Count - 1; i >= 0; i-- )
      {
        SelectionRange range = selectedRanges[ i ];

        if( range.Contains( dataPath ) )
          return range;
      }

      return null;
    }
  }
}
