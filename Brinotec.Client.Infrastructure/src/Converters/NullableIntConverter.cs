/*
 * Passes values to the view unchanged. On the way back it turns the bound value into an int, and
 * input that does not parse yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Brinotec.Client.Infrastructure.Converters
{
    public class NullableIntConverter : IValueConverter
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

            // A value already of type Int32 goes back as it is. Anything else is converted with
            // ToString and parsed, and text such as "7.5" or "x" fails the parse and yields null.
            switch (valueTypeStr)
            {
                case "Int32":
                case "Nullable`1":
                    return value;
                default:
                    int result;
                    // A parsed value comes back as an int. For example, "7" gives
                    // 7.
                    return int.TryParse(value.ToString(), out result) ? (int?) result : default(int?);
            }
        }
    }
}
