/*
 * Picks the visibility of profile fields from the converter parameter. With "Language", the target
 * shows for any bound language not named English; with "Interpreter", it shows when the bound
 * reference value is named "Yes". Matching ignores case and uses the invariant culture, and a null
 * value or any other parameter collapses the target.
 */
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Common;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brinotec.Modules.PatientProfile.Converters
{
    public class ProfileVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                const StringComparison comparison = StringComparison.InvariantCultureIgnoreCase;
                // A bound language named "english" matches "English" here, so the target is
                // collapsed.
                if (parameter.ToString().Equals("Language", comparison))
                    return value != null ? (((Languages)value).Name.Equals("English", comparison) ? Visibility.Collapsed : Visibility.Visible) : Visibility.Collapsed;

                if (parameter.ToString().Equals("Interpreter", comparison))
                    return value != null ? (((IReferenceData)value).Name.Equals("Yes", comparison) ? Visibility.Visible : Visibility.Collapsed) : Visibility.Collapsed;

                return Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// When a parameter is given, Visible maps to true and any other visibility or a null value
        /// maps to false; without a parameter the result is true.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
                return value != null ? (((Visibility)value) == Visibility.Visible ? true : false) : false;
            return true;
        }
    }
}
