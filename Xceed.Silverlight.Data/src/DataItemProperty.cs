using System.Collections;
namespace Xceed.Silverlight.Data {
  /// <summary>
  /// Describes one property of a data item: whether it can be sorted and whether a custom sort
  /// comparer can be set on it.
  /// </summary>
  internal abstract class DataItemProperty {
    
    ///<summary>
    ///When overridden in a derived class, indicates whether the property
    ///can be used for sorting. For example, a property that calls a
    ///server-side method cannot be used for sorting.
    ///</summary>
    public abstract bool CanSort {
        get;
    }

    ///<summary>
    ///When overridden in a derived class, indicates whether the sort comparer
    ///can be assigned to the property.
    ///</summary>
    public abstract bool CanUseSortComparer {
        get;
    }
    
    ///<summary>
    ///Gets or sets the sort comparer used by the sort/group to sort the items
    ///when the default comparisons do not apply.
    ///</summary>
    public abstract IComparer SortComparer {
        get;
        set;
    }
    
    protected DataItemProperty() :  base() {
    }
  }
}
