/*
 * Maps a Condition to a Visibility for indicator elements, using the converter parameter to say
 * which indicator is asking; anything that is not a Condition collapses. It works one way only:
 * ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Brinotec.Common.Models;
using Condition = Brinotec.Common.Models.Condition;

namespace Brinotec.Modules.Adt.Converters
{
  public class AdtConditionVisibilityConverter : IValueConverter
  {

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var condition = value as Condition;

      if (condition != null)
      {
        // Code B shows every indicator, S shows only the SI indicator and D only the DNR
        // indicator, so S and D need a non-null parameter. Any other code collapses.
        switch (condition.Code)
        {
          case "S":
            if (parameter.ToString() == "SI")
            {
              return Visibility.Visible;
            }
            break;
          case "B":
            return Visibility.Visible;
          case "D":
            if (parameter.ToString() == "DNR")
            {
              return Visibility.Visible;
            }
            break;
          default:
            return Visibility.Collapsed;
        }

      }

      return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return null;
    }
  }
}
