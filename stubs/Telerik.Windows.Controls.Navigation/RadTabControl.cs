// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.Navigation.dll): tab control.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Tab control whose SelectionChanged carries RadSelectionChangedEventArgs and is raised only for
    /// its own selection.
    /// </summary>
    public class RadTabControl : System.Windows.Controls.TabControl
    {
        public static readonly new RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(RadSelectionChangedEventHandler), typeof(RadTabControl));

        public new event RadSelectionChangedEventHandler SelectionChanged
        {
            add { this.AddHandler(SelectionChangedEvent, value); }
            remove { this.RemoveHandler(SelectionChangedEvent, value); }
        }

        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            this.RaiseEvent(new RadSelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTabItem();
        }
    }

    /// <summary>
    /// Tab of a RadTabControl.
    /// </summary>
    public class RadTabItem : TabItem
    {
    }
}
