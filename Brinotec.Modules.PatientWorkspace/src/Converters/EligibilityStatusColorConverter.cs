/*
 * Picks a brush from the application resources for an eligibility value: ValidationBrush5 when its
 * Code is "I", otherwise BodyTextColorBrush.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientWorkspace.Converters
{
    public class EligibilityStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is PatientEligibility)
            {
                if(((PatientEligibility)value).Code == "I")
                {
                	return Application.Current.Resources["ValidationBrush5"];
                }

            }
            // Null, a value that is not a PatientEligibility, or any other code falls back to the
            // body text brush.
            return Application.Current.Resources["BodyTextColorBrush"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
