/*
 * Passes values to the view unchanged. On the way back it turns the bound value into a double, and
 * input that does not parse as a number yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Brinotec.Client.Infrastructure.Converters
{
    public class NullableDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            string valueTypeStr = value.GetType().Name;
            switch (valueTypeStr)
            {
                case "Double":
                case "Nullable`1":
                    return value;
                default:
                    double result;
                    // double.TryParse without a format provider reads the text with the current
                    // culture, not the binding's culture argument. Example: "2.5" gives 2.5, and
                    // "abc" gives null.
                    return double.TryParse(value.ToString(), out result) ? result : default(double?);
            }

        }
    }
}
