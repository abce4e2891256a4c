/*
 * Extends GroupDescription with a settable property name and an optional IComparer for ordering
 * groups.
 */
using System.Collections;
using System.ComponentModel;
namespace Xceed.Silverlight.Data {
  internal abstract class DataGroupDescription : GroupDescription {
    
    public IComparer SortComparer {
        get;
        set;
    }
    
    public string PropertyName {
        get;
        set;
    }
    
    protected DataGroupDescription() :  base() {
    }
  }
}
