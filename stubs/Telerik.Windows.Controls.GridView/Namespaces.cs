// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.Data.dll, built here with the grid view):
// a namespace the Brinotec files import without using any of its types; it holds only this marker so that the imports resolve.
namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    internal static class NamespaceMarker
    {
    }
}
