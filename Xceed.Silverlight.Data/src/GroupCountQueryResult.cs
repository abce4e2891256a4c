/*
 * Holds a non-null sequence of group counts. It stores the reference as given, so a lazy sequence
 * is evaluated each time it is read.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
  public sealed class GroupCountQueryResult
  {
    public GroupCountQueryResult( IEnumerable<Int64> groupCounts )
    {
      if( groupCounts == null )
        throw new ArgumentNullException( "groupCounts" );

      this.GroupCounts = groupCounts;
    }

    public IEnumerable<Int64> GroupCounts { get; private set; }
  }
}
