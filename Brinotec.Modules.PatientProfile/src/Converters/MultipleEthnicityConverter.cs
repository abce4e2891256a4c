/*
 * Reduces a sequence of ethnicity records to one label for a WPF binding. The result is null when
 * the value is not such a sequence or is empty, the record's ethnicity name when there is exactly
 * one record, and a fixed notice when there are more. Converting back returns the value unchanged.
 */
using Brinotec.Modules.PatientProfile.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Brinotec.Modules.PatientProfile.Converters
{
    public class MultipleEthnicityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var items = value as IEnumerable<EthnicityInformation>;

            if (items == null)
            {
                return null;
            }
            else
            {
                // Three records give the notice, and one record gives its own name.
                if (items.Count() > 1)
                {
                    return "MULTIPLE ETHNICITIES SPECIFIED";
                }
                else if (items.Count() == 1)
                {
                    return items.FirstOrDefault().EthnicityName;
                }
                else
                {
                    return null;
                }

            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

    }
}
