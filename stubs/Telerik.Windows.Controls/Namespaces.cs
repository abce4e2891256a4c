// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.dll): namespaces the Brinotec files import
// without using any of their types; each holds only this marker so that the imports resolve.
namespace Telerik.Windows.Data
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.ExtensionMethods
{
    internal static class NamespaceMarker
    {
    }
}
