// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.dll): collection helpers.
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Removes items from a list one at a time, so an observable list reports each removal.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Removes every item the condition holds for.
        /// </summary>
        public static void RemoveAll<T>(this IList<T> list, Func<T, bool> condition)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (condition(list[i]))
                {
                    list.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes every item.
        /// </summary>
        public static void RemoveAll<T>(this IList<T> list)
        {
            list.RemoveAll(item => true);
        }
    }
}
