// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.dll): expander.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Expander whose Expanded event carries RadRoutedEventArgs.
    /// </summary>
    public class RadExpander : Expander
    {
        public static readonly new RoutedEvent ExpandedEvent = EventManager.RegisterRoutedEvent(
            "Expanded", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadExpander));

        public new event RadRoutedEventHandler Expanded
        {
            add { this.AddHandler(ExpandedEvent, value); }
            remove { this.RemoveHandler(ExpandedEvent, value); }
        }

        protected override void OnExpanded()
        {
            base.OnExpanded();
            this.RaiseEvent(new RadRoutedEventArgs(ExpandedEvent, this));
        }
    }
}
