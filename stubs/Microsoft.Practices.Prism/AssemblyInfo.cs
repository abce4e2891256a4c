// Stand-in for Prism 4's XAML namespace mapping: lets XAML name the region attached properties with the Prism URI.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Regions")]
[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Interactivity.InteractionRequest")]
