/*
 * Returns true for any non-null value, with one exception: when the parameter is "StringId", a
 * Model<string> whose ID is null or empty gives false. ConvertBack passes the value through
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Brinotec.Common;

namespace Brinotec.Client.Infrastructure.Converters
{
    public class ObjectToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                //if there's a string to test
                if (parameter != null && value is Model<string> && "StringId".Equals(parameter)
                    && string.IsNullOrEmpty((value as Model<string>).ID))
                {
                    // The parameter must equal the string "StringId" exactly for this case to
                    // apply.
                    return false;
                }
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
