/*
 * Passes notes text to the view unchanged. On the way back it wraps each carriage-return separated
 * line of 83 characters or more with the WrapOn extension.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using Brinotec.Client.Infrastructure.Extensions;

namespace Brinotec.Client.Infrastructure.Converters
{
    public class NotesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(string.IsNullOrEmpty(value.ToString()))
                return "";

            // Splitting on '\r' alone leaves the '\n' of a CRLF pair at the start of the next
            // piece.
            var strings = value.ToString().Split('\r');
            var result = new StringBuilder();
            foreach (var item in strings)
            {
                if (item.Length >= 83)
                {
                    var wrappedText = item.WrapOn(83);
                    result.Append(wrappedText);
                }
                else
                {
                    result.Append(item);
                }
                result.Append('\r');
            }
            // Each piece gets a '\r' back. TrimEnd then removes the last one, together with any
            // trailing empty lines of the input.
            return result.ToString().TrimEnd('\r');
        }
    }
}
