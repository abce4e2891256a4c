/*
 * Carries the inputs and the result of a count query. CountQueryParameters bundles optional sort,
 * filter, jump and filter-group requests, after checking that each is consistent with the sort.
 * CountQueryResult wraps a non-negative item count.
 */
using System;

namespace Xceed.Silverlight.Data
{
  public struct CountQueryParameters
  {
    internal CountQueryParameters(SortRequest sort, FilterRequest filter, JumpRequest jump, FilterGroupRequest filterGroup)
      : this()
    {
      // A jump needs a sort with at least as many sort descriptions as jump values, since each
      // value pairs with one sort field; for example, 3 jump values against 2 sort descriptions
      // throws.
      if (jump != null)
      {
        if (sort == null)
          throw new ArgumentNullException("sort");

        if (sort.SortDescriptions.Count < jump.Values.Count)
          throw new DataInternalException();
      }
      if (filterGroup != null)
      {
        int sortCount;
        // With no sort, the filter group is checked against zero sort fields, so a filter group
        // with one or more values throws.
        if (sort == null)
        {
          sortCount = 0;
        }
        else
        {
          sortCount = sort.SortDescriptions.Count;
        }

        if (sortCount < filterGroup.Values.Count)
        {
          throw new DataInternalException();
        }
      }

      Sort = sort;
      Filter = filter;
      Jump = jump;
      FilterGroup = filterGroup;
    }

    public SortRequest Sort
    {
      get;
      private set;
    }

    public FilterRequest Filter
    {
      get;
      private set;
    }

    public JumpRequest Jump
    {
      get;
      private set;
    }

    public FilterGroupRequest FilterGroup
    {
      get;
      private set;
    }
  }

  public sealed class CountQueryResult
  {
    public CountQueryResult(long count)
    {
      // Zero is accepted; only a negative count throws.
      if (count < 0)
      {
        throw new ArgumentOutOfRangeException("count", "count must be greater than or equal to zero.");
      }
      m_count = count;
    }

    // Properties
    public long Count
    {
      get
      {
        return m_count;
      }
    }

    // Fields
    private long m_count;
  }
}
