/*
 * Abstract factory that lets each item type supply copies, placeholder "dummy" items and dummy
 * stat results.
 */
namespace Xceed.Silverlight.Data {
  internal abstract class DataItemFactory<T> {
    
    protected abstract internal T CreateInstance(T templateItem);
    
    protected abstract internal StatResults CreateDummyStatResults(StatParameters parameters);
    
    protected abstract internal bool IsDummy(T item);
    
    protected DataItemFactory() :  base() {
    }
  }
}
