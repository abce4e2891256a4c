// Stand-in for the Silverlight Toolkit's System.Windows.Controls.Input: the AutoCompleteBox's default template is in
// Themes/Generic.xaml.
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
