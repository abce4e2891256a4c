// Stand-in for Silverlight's DesignerProperties.IsInDesignTool, which WPF's DesignerProperties lacks.
using System.Windows;

namespace System.ComponentModel
{
    public static class DesignerPropertiesExtensions
    {
        extension(DesignerProperties)
        {
            /// <summary>
            /// True while a designer hosts the code, as WPF's design-mode property tells.
            /// </summary>
            public static bool IsInDesignTool
            {
                get { return DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
            }
        }
    }
}
