/*
 * Shows or hides an element by pairing a status code with a parameter that names which element is
 * being tested. The status comes from a string or from the Code of a ReferenceData value, and the
 * parameter is read the same way. The element is Visible only when the pair matches. Otherwise the
 * result is Collapsed for Visibility targets and null for any other target type. Converting back
 * is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Converters
{
    public class RhiStatusToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter != null)
            {
                // Both values start empty. A null or unrecognized value then takes the
                // empty-status case, and an unrecognized parameter matches no case.
                string val = "";
                string par = "";

                if (value != null)
                {
                    if (value is string)
                        val = (string)value;
                    else if (value is ReferenceData)
                        val = ((ReferenceData)value).Code;
                }
                if (parameter is ReferenceData)
                    par = ((ReferenceData)parameter).Code;
                else if (parameter is string)
                    par = (string)parameter;

                // An empty status, "P" and "E" all select the "ENTERED" element, while "N", "R"
                // and "A" each select the element whose parameter is the same letter. For example,
                // status "R" with parameter "R" is Visible, but with "ENTERED" it falls through to
                // the code below.
                switch (val)
                {
                    case "":
                    case null:
                    case "P":
                    case "E":
                        {
                            if (par == "ENTERED")
                                return Visibility.Visible;
                            break;
                        }
                    case "N":
                        {
                            if (par == "N")
                                return Visibility.Visible;
                            break;
                        }

                    case "R":
                        {
                            if (par == "R")
                                return Visibility.Visible;
                            break;
                        }

                    case "A":
                        {
                            if (par == "A")
                                return Visibility.Visible;
                            break;
                        }
                }
            }

            // This point is reached for every pair that does not match, for status codes not
            // listed above, and when the parameter is null.
            if (targetType == typeof(Visibility))
                return Visibility.Collapsed;

            return null;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
