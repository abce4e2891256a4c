/*
 * Converts between a time of day held as a TimeSpan and a DateTime on today's date. Convert and
 * ConvertBack share identical logic, so each one picks the direction from the runtime type of the
 * value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Brinotec.Client.Infrastructure.Converters
{
    public class DateTimeToTimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // A null value matches neither type test and falls through to the final null. For
            // 2h30m the result is today at 02:30:00.
            if (value is TimeSpan?)
            {
                var ts = (TimeSpan?)value;
                if (!ts.HasValue)
                    return null;
                else
                    return DateTime.Today.AddSeconds(ts.Value.TotalSeconds);
            }
            else if (value is DateTime?)
            {
                var dt = (DateTime?)value;
                if (!dt.HasValue)
                    return null;
                else
                    return dt.Value.TimeOfDay;
            }
            else
                return null;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value is TimeSpan?)
            {
                var ts = (TimeSpan?)value;
                if (!ts.HasValue)
                    return null;
                else
                    return DateTime.Today.AddSeconds(ts.Value.TotalSeconds);
            }
            else if (value is DateTime?)
            {
                var dt = (DateTime?)value;
                if (!dt.HasValue)
                    return null;
                else
                    return dt.Value.TimeOfDay;
            }
            else
                return null;
        }
    }
}
