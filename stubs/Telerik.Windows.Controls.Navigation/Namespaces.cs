// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.Navigation.dll): namespaces the Brinotec files
// import without using any of their types; each holds only this marker so that the imports resolve.
namespace Telerik.Windows.Controls.TabControl
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.Navigation
{
    internal static class NamespaceMarker
    {
    }
}
