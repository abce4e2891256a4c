/*
 * Turns a sequence of ethnicity records into one line of text for a WPF binding by joining each
 * record's ethnicity name with a comma and a space. Converting back returns the value unchanged.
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
    public class CommaSeperatedEthnicityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Names keep the sequence order, so records named A then B give "A, B"; an empty
            // sequence gives an empty string.
            return string.Join(", ", (value as IEnumerable<EthnicityInformation>).Select(item => item.EthnicityName).ToArray());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
