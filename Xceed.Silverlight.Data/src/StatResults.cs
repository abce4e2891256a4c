/*
 * Holds the stat results returned for one stat-values request, keeping the given sequence as is.
 */
using System.Collections.Generic;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
  internal class StatResults
  {
    public StatResults( IEnumerable<StatResult> statResults )
    {
      this.Results = statResults;
    }

    public IEnumerable<StatResult> Results
    {
      get;
      private set;
    }
  }
}
