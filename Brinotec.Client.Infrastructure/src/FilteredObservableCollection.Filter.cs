using System.Linq;

namespace Brinotec.Client.Infrastructure
{
    public partial class FilteredObservableCollection<T>
    {
        /// <summary>
        /// Shows the loaded records that pass every filter, in load order, and raises DataLoaded
        /// with them.
        /// </summary>
        public void DoFilterData()
        {
            var predicate = GetWherePredicate();
            var items = predicate == null ? innerCollection.ToList() : innerCollection.Where(predicate.Compile()).ToList();

            ClearItems();
            foreach (var item in items)
            {
                Add(item);
            }

            RaiseDataLoaded(items);
        }
    }
}
