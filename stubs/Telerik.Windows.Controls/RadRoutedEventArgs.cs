// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.dll): routed event data of the Rad controls.
using System.Windows;

namespace Telerik.Windows
{
    /// <summary>
    /// Routed event data raised by the Rad controls (menu item clicks, value changes, tile state changes).
    /// </summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs()
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}
