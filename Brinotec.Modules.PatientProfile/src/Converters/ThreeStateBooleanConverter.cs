/*
 * Maps a nullable boolean to text and back for a WPF binding: with the parameter YESNO the codes
 * are Y, N and E for null, otherwise 1, 0 and null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Resources;

namespace Brinotec.Modules.PatientProfile.Converters
{
    public class ThreeStateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // A non-null value must be a boolean, or this cast throws.
                if ((bool)value)
                {
                    // The YESNO test here ignores case, while for a null value below only
                    // uppercase YESNO gives E.
                    if (parameter == null || !parameter.ToString().ToUpper().Equals("YESNO"))
                        return "1";
                    else
                        return "Y";
                }
                else
                {
                    if (parameter == null || !parameter.ToString().ToUpper().Equals("YESNO"))
                        return "0";
                    else
                        return "N";
                }
            }
            else
            {
                if(parameter != null && parameter.ToString().Equals("YESNO"))
                {
                    return "E";
                }
                else
                {
                    return null;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // ConvertBack ignores the parameter: Y or 1 gives true, E gives null, and any
                // other text, such as N or 0, gives false.
                if (value.ToString().Equals("Y") || value.ToString().Equals("1"))
                    return true;
                else if (value.ToString().Equals("E"))
                    return null;
                else return false;
            }
            else return null;
        }
    }
}
