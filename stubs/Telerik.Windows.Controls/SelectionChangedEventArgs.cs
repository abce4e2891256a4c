// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.dll): selection event data of the Rad selectors.
using System.Collections;
using System.Windows;
using Telerik.Windows;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Items added to and removed from the selection of a Rad selector.
    /// </summary>
    public class SelectionChangedEventArgs : RadRoutedEventArgs
    {
        public SelectionChangedEventArgs(RoutedEvent routedEvent, IList removedItems, IList addedItems) : base(routedEvent)
        {
            this.RemovedItems = removedItems ?? new object[0];
            this.AddedItems = addedItems ?? new object[0];
        }

        public IList AddedItems { get; private set; }

        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// The selection event data of the tab control.
    /// </summary>
    public class RadSelectionChangedEventArgs : SelectionChangedEventArgs
    {
        public RadSelectionChangedEventArgs(RoutedEvent routedEvent, IList removedItems, IList addedItems) : base(routedEvent, removedItems, addedItems)
        {
        }
    }

    public delegate void RadSelectionChangedEventHandler(object sender, RadSelectionChangedEventArgs e);
}
