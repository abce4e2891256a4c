// Stand-in for the XAML namespaces of Silverlight's System.Windows.Controls: HyperlinkButton and ChildWindow join
// the presentation namespace, and the SDK namespace names WPF's own DataGrid, forwarded from here.
using System.Runtime.CompilerServices;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation/sdk", "System.Windows.Controls")]
[assembly: TypeForwardedTo(typeof(System.Windows.Controls.DataGrid))]
