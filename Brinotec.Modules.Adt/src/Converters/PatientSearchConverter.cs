using System;
using System.Windows.Data;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Converters
{
  /// <summary>
  /// Lets a patient search box set a PatientBanner property: the picked PatientSearch becomes its
  /// banner; anything else (a cleared box) sets null.
  /// </summary>
  public class PatientSearchConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var search = value as PatientSearch;
      return search != null && !string.IsNullOrEmpty(search.ID) ? search.ConvertToPatientBanner() : value as PatientBanner;
    }
  }
}
