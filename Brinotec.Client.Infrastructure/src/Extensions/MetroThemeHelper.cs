/*
 * Defines two attached properties that let any element in XAML carry a pair of DataTemplates: one
 * for an icon in its normal state and one for its mouse-over state. Each property can be read or
 * written only through its static Get and Set pair.
 */
using System.Windows;

namespace Brinotec.Client.Infrastructure.Extensions
{
    public class MetroThemeHelper : DependencyObject
    {
        /// <summary>
        /// The default is a single empty DataTemplate, created once at registration and shared by
        /// every element that never sets the property.
        /// </summary>
        public static readonly DependencyProperty MetroIconTemplateProperty =
            DependencyProperty.RegisterAttached("MetroIconTemplate",
            typeof(DataTemplate), typeof(MetroThemeHelper), new PropertyMetadata(new DataTemplate()));

        public static readonly DependencyProperty MetroMouseOverIconTemplateProperty =
            DependencyProperty.RegisterAttached("MetroMouseOverIconTemplate",
            typeof(DataTemplate), typeof(MetroThemeHelper), new PropertyMetadata(new DataTemplate()));

        public static DataTemplate GetMetroIconTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(MetroIconTemplateProperty);
        }

        public static void SetMetroIconTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(MetroIconTemplateProperty, value);
        }

        public static DataTemplate GetMetroMouseOverIconTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(MetroMouseOverIconTemplateProperty);
        }

        public static void SetMetroMouseOverIconTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(MetroMouseOverIconTemplateProperty, value);
        }
    }
}
