// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.Input.dll): a namespace the Brinotec files
// import without using any of its types; it holds only this marker so that the import resolves.
namespace Telerik.Windows.Controls.Input
{
    internal static class NamespaceMarker
    {
    }
}
