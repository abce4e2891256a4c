// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.dll): maps the Telerik XAML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
