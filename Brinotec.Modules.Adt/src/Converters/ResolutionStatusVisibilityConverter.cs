/*
 * Shows an element only when the bound value's text is exactly "Pending". The string comparison is
 * ordinal and case-sensitive, so "pending", null and every other value collapse. ConvertBack
 * returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Brinotec.Modules.Adt.ViewModels;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Converters
{
  public class ResolutionStatusVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null)
        return Visibility.Collapsed;

      if (value.ToString() == "Pending")
      {
        return Visibility.Visible;
      }
      else
      {
        return Visibility.Collapsed;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return null;
    }
  }
}
