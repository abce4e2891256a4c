// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.dll): visual tree search helpers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Finds ancestors and descendants of an element by type, walking the visual tree and, where an
    /// element has no visual parent, its logical parent.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T, not counting the element itself; null when there is none.
        /// </summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var parent = GetParent(element); parent != null; parent = GetParent(parent))
            {
                if (parent is T found)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Every descendant of type T, depth first in visual order, not counting the element itself.
        /// </summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (!(element is Visual) && !(element is System.Windows.Media.Media3D.Visual3D))
            {
                yield break;
            }

            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var descendant in child.ChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }

        internal static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }

            DependencyObject parent = null;
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                parent = VisualTreeHelper.GetParent(element);
            }

            if (parent == null && element is FrameworkElement frameworkElement)
            {
                parent = frameworkElement.Parent ?? frameworkElement.TemplatedParent;
            }
            else if (parent == null && element is FrameworkContentElement contentElement)
            {
                parent = contentElement.Parent;
            }

            return parent;
        }
    }
}
