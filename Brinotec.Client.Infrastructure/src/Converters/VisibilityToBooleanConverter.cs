using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Brinotec.Client.Infrastructure.Converters
{
    /// <summary>
    /// Inverse of VisibilityConverter: Convert maps Visibility to bool and ConvertBack maps values
    /// to Visibility. Any non-null parameter inverts both directions.
    /// </summary>
    public class VisibilityToBooleanConverter : IValueConverter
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
                if (value != null)
                {
                    // A non-Visibility value throws InvalidCastException here.
                    var visibility = (Visibility)value;
                    if (visibility == Visibility.Visible)
                        return true;
                    return false;
                }
                // Null reads as false uninverted and true inverted.
                return false;
            }

            if (value != null)
            {
                var visibility = (Visibility)value;
                if (visibility == Visibility.Visible)
                    return false;
                return true;
            }
            return true;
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
            if (parameter == null)
            {
                if (value != null)
                {
                    var type = value.GetType();

                    // Same rules as VisibilityConverter.Convert: collections by Count, bool
                    // directly, positive int, any DateTime, then non-empty text.
                    if (type.GetInterfaces().Any(x => x == typeof(ICollection)))
                    {
                        return (value as ICollection).Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                    }

                    if (type == typeof(bool))
                    {
                        return (bool)value ? Visibility.Visible : Visibility.Collapsed;
                    }

                    if (value.GetType() == typeof(int))
                    {
                        return (int)value > 0 ? Visibility.Visible : Visibility.Collapsed;
                    }

                    if (value.GetType() == typeof(DateTime?))
                    {
                        return ((DateTime?)value).HasValue ? Visibility.Visible : Visibility.Collapsed;
                    }

                    if (!string.IsNullOrEmpty(value.ToString()))
                        return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            // The inverted path skips the collection and date checks, so those go by ToString
            // alone.
            if (value != null)
            {
                if (value.GetType() == typeof(bool))
                {
                    return (bool)value ? Visibility.Collapsed : Visibility.Visible;
                }

                if (value.GetType() == typeof(int))
                {
                    return (int)value > 0 ? Visibility.Collapsed : Visibility.Visible;
                }

                if (!string.IsNullOrEmpty(value.ToString()))
                    return Visibility.Collapsed;
            }

            // Null gives Visible when inverted.
            return Visibility.Visible;
        }
    }
}
