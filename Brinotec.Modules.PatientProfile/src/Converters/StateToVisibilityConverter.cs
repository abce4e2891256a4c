/*
 * Converts a numeric code to Visibility for a WPF binding, where the converter parameter picks
 * which range is shown: "US" shows codes below 52 and "FOREIGN" shows codes 52 and above.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Resources;

namespace Brinotec.Modules.PatientProfile.Converters
{
    public class StateToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long temp;
            // Parameter matching is exact and case-sensitive; any other parameter falls through to
            // Collapsed.
            if (!string.IsNullOrEmpty(parameter.ToString()) && parameter.ToString().Equals("US"))
            {
                if (value != null && value.ToString() != "")
                {
                    if (long.TryParse(value.ToString(), out temp))
                    {
                        // For example 51 gives Visible and 52 gives Collapsed; text that doesn't
                        // parse as a number falls through to Collapsed.
                        return (temp < 52) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
                else
                {
                    // A missing or empty value counts as visible for US only, while FOREIGN
                    // collapses it.
                    return Visibility.Visible;
                }
            }
            else if (!string.IsNullOrEmpty(parameter.ToString()) && parameter.ToString().Equals("FOREIGN"))
            {
                if (value != null && value.ToString() != "")
                {
                    if (long.TryParse(value.ToString(), out temp))
                    {
                        return (temp > 51) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
