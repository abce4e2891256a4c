/*
 * Wraps a few Silverlight calls behind one static API: design-mode detection, rendering an element
 * to a bitmap, parsing XAML strings and reading the focused element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Markup;

namespace Xceed.Silverlight.Compatibility
{
	internal static class CompatibilityUtils
	{
		public static bool IsInDesignTool
		{
			get
			{
				return System.ComponentModel.DesignerProperties.IsInDesignTool;
			}
		}

		public static ImageSource CreateImageFrom( FrameworkElement element )
		{
			// Renders the element's current visuals into a new bitmap; passing null as the
			// transform applies none.
			return new System.Windows.Media.Imaging.WriteableBitmap( element, null );
		}

		public static object XamlParse( string xamlString )
		{
			return System.Windows.Markup.XamlReader.Load( xamlString );
		}

		public static object GetFocusedElement(DependencyObject scope)
		{
			return FocusManager.GetFocusedElement();
		}

	}
}
