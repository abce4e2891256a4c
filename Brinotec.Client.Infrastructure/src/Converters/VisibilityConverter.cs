using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Brinotec.Client.Infrastructure.Converters
{
    /// <summary>
    /// Turns a value into Visibility. With no parameter a "truthy" value is Visible; with any
    /// non-null parameter the result is inverted.
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            { 
                if(value != null)
                {
                    var type = value.GetType();

                    // Collections are tested first, so an empty collection is Collapsed even
                    // though its ToString() is never empty.
                    if (type.GetInterfaces().Any(x => x == typeof(ICollection)))
                    {
                        return (value as ICollection).Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                    }
                    
                    if (type == typeof(bool))
                    {

                        if ((bool)value)
                            return Visibility.Visible;
                        return Visibility.Collapsed;
                    }

                    // Only positive ints count as visible; zero and negatives collapse.
                    if (value.GetType() == typeof(int))
                    {
                        if ((int)value > 0)
                            return Visibility.Visible;
                        return Visibility.Collapsed;
                    }

                    // A boxed DateTime? is boxed as DateTime, so this branch is reached only
                    // through that type. A non-null date falls through to the ToString test and
                    // shows.
                    if (value.GetType() == typeof(DateTime?))
                    {
                        return ((DateTime?)value).HasValue ? Visibility.Visible : Visibility.Collapsed;
                    }

                    // Any other type is visible when its text is non-empty, so enums and numbers
                    // other than int almost always show.
                    if (!string.IsNullOrEmpty(value.ToString()))
                        return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            // The inverted path has no collection or date branch, so those types are judged only
            // by their ToString text.
            if(value != null)
            {
                if (value.GetType() == typeof(bool))
                {

                    if ((bool)value)
                        return Visibility.Collapsed;
                    return Visibility.Visible;
                }

                if (value.GetType() == typeof(int))
                {
                    if ((int)value > 0)
                        return Visibility.Collapsed;
                    return Visibility.Visible;
                }

                if (!string.IsNullOrEmpty(value.ToString()))
                    return Visibility.Collapsed;
            }

            // Null is Visible when inverted, the opposite of the uninverted path.
            return Visibility.Visible;

        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Visible maps to true; Hidden-like values and null map to false, or the reverse when
            // a parameter is given. A non-Visibility value throws on the cast.
            if (parameter == null)
            {
                if (value != null)
                {
                    var visibility = (Visibility) value;

                    if (visibility == Visibility.Visible)
                        return true;
                    return false;
                }
                return false;
            }

            if (value != null)
            {
                var visibility = (Visibility) value;

                if (visibility == Visibility.Visible)
                    return false;
                return true;
            }
            return true;
        }
    }
}
