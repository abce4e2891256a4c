/*
 * Formats a PatientSearch for display. It returns Name alone, or "Name (ActualName)" when the two
 * differ. With the parameter "Visibility" it returns Visible or Collapsed instead, according to
 * whether the names differ. Any other value gives null, and ConvertBack returns its input
 * unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Brinotec.Common.Models;

namespace Brinotec.Client.Infrastructure.Converters
{
    public class PatientNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object data = null;
            if (value != null && value is PatientSearch)
            {
                PatientSearch patient = value as PatientSearch;
                // A null Name takes the else branch, giving Collapsed or a null string. Example:
                // Name "X" with ActualName "Y" gives "X (Y)", while equal names give just "X".
                if (patient.Name != null && !patient.Name.Equals(patient.ActualName))
                {
                    if (parameter != null && parameter.ToString().Equals("Visibility"))
                    {
                        data = Visibility.Visible;
                    }
                    else
                    {
                        data = patient.Name + " (" + patient.ActualName + ")";
                    }
                }
                else
                {
                    if (parameter != null && parameter.ToString().Equals("Visibility"))
                    {
                        data = Visibility.Collapsed;
                    }
                    else
                    {
                        data = patient.Name;
                    }
                }
            }

            return data;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
