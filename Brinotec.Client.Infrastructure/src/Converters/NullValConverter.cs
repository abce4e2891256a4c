using System;
using System.Globalization;
using System.Windows.Data;

namespace Brinotec.Client.Infrastructure.Converters
{
    /// <summary>
    /// Shows a value after the caption given as ConverterParameter, e.g. "Client SL App Path: " +
    /// path; a null or empty value shows nothing.
    /// </summary>
    public class NullValConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return null;
            }

            return string.Concat(parameter, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
