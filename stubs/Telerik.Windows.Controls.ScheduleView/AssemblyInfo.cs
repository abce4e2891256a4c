// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.ScheduleView.dll): maps the Telerik XAML namespace; its template is in Themes/Generic.xaml.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.ScheduleView")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
