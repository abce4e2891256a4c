/*
 * Builds display text for a language record in a WPF binding by putting the converter parameter
 * string in front of the language name, unless the name already starts with that string. A value
 * that is not a language record gives null, and converting back returns the value unchanged.
 */
using Brinotec.Modules.PatientProfile.Models;
using System;

using System.Globalization;

using System.Windows;
using System.Windows.Data;

namespace Brinotec.Modules.PatientProfile.Converters
{
    public class LanguageIsoCodeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as Languages;
            if (item != null)
            {
                var param = parameter as string;
                // The prefix test is case-sensitive, so parameter "ENG" leaves "ENGLISH" as it is
                // but turns "SPANISH" into "ENG SPANISH".
                if (item.Name.StartsWith(param))
                {

                    return item.Name;
                }
                else
                {
                    return param + " " + item.Name;
                }

            }
            else
            {

                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

    }
}
