/*
 * Holds a grouping, a sorting and a filtering context together with a non-empty, read-only list of
 * primary keys, so they can be compared, hashed and copied as one value. Equality checks the three
 * contexts and then the keys in order, while the hash uses only the three contexts. The two
 * sort-order methods pass group names and sort descriptions to DataUtils.GetSortOrder, and the
 * complete one also passes the primary keys.
 */
namespace Xceed.Silverlight.Data
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;

  internal sealed class DataSourceContext
  {
    private readonly DataSourceFilterContext m_filterContext;
    private readonly DataSourceGroupContext m_groupContext;
    private readonly DataSourceSortContext m_sortContext;
    private readonly IList<SortDescription> m_primaryKeys;

    internal DataSourceContext(DataSourceGroupContext groupContext, DataSourceSortContext sortContext, DataSourceFilterContext filterContext, IEnumerable<SortDescription> primaryKeys)
    {
      if( groupContext == null )
        throw new ArgumentNullException("groupContext");
      if( sortContext == null )
        throw new ArgumentNullException("sortContext");
      if( filterContext == null )
        throw new ArgumentNullException("filterContext");
      if( primaryKeys == null )
        throw new ArgumentNullException("primaryKeys");
      // An empty key list is rejected, so every context carries at least one primary key for the
      // complete sort order.
      if( primaryKeys.Any() == false )
        throw new ArgumentException("A primary key is required.", "primaryKeys");

      m_groupContext = groupContext;
      m_sortContext = sortContext;
      m_filterContext = filterContext;
      // Copying into a new list before wrapping it read-only keeps later changes to the caller's
      // sequence from reaching this context.
      m_primaryKeys = primaryKeys.ToList().AsReadOnly();
    }

    internal DataSourceContext(GroupHandler groupHandler, SortingHandler sortHandler, FilteringHandler filterHandler, IEnumerable<SortDescription> primaryKeys)
      : this(new DataSourceGroupContext(groupHandler), new DataSourceSortContext(sortHandler), new DataSourceFilterContext(filterHandler), primaryKeys)
    { }

    /// <summary>
    /// Each context is cloned, while the primary keys go through the main constructor, which copies
    /// them into a new read-only list.
    /// </summary>
    private DataSourceContext(DataSourceContext copy)
      : this(copy.GroupContext.Clone(), copy.SortContext.Clone(), copy.FilterContext.Clone(), copy.PrimaryKeys)
    { }

    internal DataSourceFilterContext FilterContext
    {
      get
      {
        return m_filterContext;
      }
    }

    internal DataSourceGroupContext GroupContext
    {
      get
      {
        return m_groupContext;
      }
    }

    internal DataSourceSortContext SortContext
    {
      get
      {
        return m_sortContext;
      }
    }

    internal IList<SortDescription> PrimaryKeys
    {
      get
      {
        return m_primaryKeys;
      }
    }

    /// <summary>
    /// Primary keys are left out of the hash, which still agrees with Equals because equal contexts
    /// give equal hashes whatever their keys. Example: context hashes 1, 2 and 3 give 11 + 17 + 34
    /// + 51 = 113.
    /// </summary>
    public override int GetHashCode()
    {
      int modifiedHashCode = 11;
      modifiedHashCode += 17 * this.FilterContext.GetHashCode();
      modifiedHashCode += 17 * this.GroupContext.GetHashCode();
      modifiedHashCode += 17 * this.SortContext.GetHashCode();
      return modifiedHashCode;
    }

    public override bool Equals(object obj)
    {
      if( object.ReferenceEquals(obj, this) )
        return true;

      DataSourceContext otherContext = obj as DataSourceContext;

      if( object.ReferenceEquals(otherContext, null) )
        return false;

      // Different hashes rule out equality before the member comparisons run.
      if( otherContext.GetHashCode() != this.GetHashCode() )
        return false;

      // The primary keys must match element by element and in the same order.
      return object.Equals(otherContext.FilterContext, this.FilterContext) &&
             object.Equals(otherContext.GroupContext, this.GroupContext) &&
             object.Equals(otherContext.SortContext, this.SortContext) &&
             otherContext.PrimaryKeys.SequenceEqual(this.PrimaryKeys);
    }

    internal DataSourceContext Clone()
    {
      return new DataSourceContext(this);
    }

    internal IEnumerable<SortDescription> GetCurrentSortOrder()
    {
      // An empty third sequence means only group names and sort descriptions contribute here,
      // unlike GetCurrentCompleteSortOrder.
      return Xceed.Silverlight.Data.DataUtils.GetSortOrder(this.GroupContext.GroupNames, this.SortContext.SortDescriptions, Enumerable.Empty<SortDescription>());
    }

    internal IEnumerable<SortDescription> GetCurrentCompleteSortOrder()
    {
      return Xceed.Silverlight.Data.DataUtils.GetSortOrder(this.GroupContext.GroupNames, this.SortContext.SortDescriptions, this.PrimaryKeys);
    }
  }
}
