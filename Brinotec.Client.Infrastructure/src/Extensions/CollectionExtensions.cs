using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Client.Infrastructure.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// The matches are copied with ToList first, because removing while iterating the Where
        /// would change the collection under enumeration.
        /// </summary>
        public static void DeleteAll<T>(this ICollection<T> collection,Func<T,bool> condition)
        {
            collection.Where(condition).ToList().ForEach(x=>collection.Remove(x));
        }

        /// <summary>
        /// Adds the items in order, each through Add, so an observable collection announces each one.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
