/*
 * Maps an authorization to Visible or Collapsed for WPF bindings, where the authorization comes
 * either as an AuthorizationType or as its id string, and the converter parameter asks for
 * Inpatient or Outpatient. An id of IP shows inpatient elements and hides outpatient ones, and OP
 * does the reverse. Any other id, a null value or any other parameter gives Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Converters
{
    public class AuthorizationTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a string or null, because a parameter of any other type throws
            // InvalidCastException here.
            var visibilityCondition = (string)parameter;
            
            AuthorizationType type = null;

            if (visibilityCondition == "Inpatient")
            {
                if (value is AuthorizationType)
                    type = (AuthorizationType)value;

                if (type != null)
                    return type.Id == "IP" ? Visibility.Visible : Visibility.Collapsed;
                else
                {
                    // This line runs for values that are not AuthorizationType, so a non-null,
                    // non-string value throws here, while "IP" with Inpatient gives Visible.
                    var stringValue = (string)value;

                    if (stringValue == "IP")
                        return Visibility.Visible;
                    else if (stringValue == "OP")
                        return Visibility.Collapsed;
                }

            }
            if (visibilityCondition == "Outpatient")
            {
                if (value is AuthorizationType)
                    type = (AuthorizationType)value;

                if (type != null)
                    return type.Id == "OP" ? Visibility.Visible : Visibility.Collapsed;
                else
                {
                    var stringValue = (string)value;
                    if (stringValue == "OP")
                        return Visibility.Visible;
                    else if (stringValue == "IP")
                        return Visibility.Collapsed;
                }
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings work, because converting back always throws.
            throw new NotImplementedException();
        }
    }
}
