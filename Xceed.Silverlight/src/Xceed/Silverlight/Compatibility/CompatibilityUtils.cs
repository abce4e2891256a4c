using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;



namespace Xceed.Silverlight.Compatibility
{
  // Summary:
  //     Helper class for common operations
  internal static class CompatibilityUtils
  {
    public static bool IsInDesignTool
    {
      get
      {
        return DesignerProperties.IsInDesignTool;
      }
    }

    public static ImageSource CreateImageFrom( FrameworkElement element )
    {
      // A null transform renders the element as it currently looks, without any extra scaling or
      // offset.
      return new WriteableBitmap( element, null );
    }

    /// <summary>
    /// Gets the element that should have focus within the specified scope.
    /// </summary>
    public static object GetFocusedElement( DependencyObject scope )
    {
      return FocusManager.GetFocusedElement();
    }

    public static object XamlParse( string xamlString )
    {
      return XamlReader.Load( xamlString );
    }
  }
}
