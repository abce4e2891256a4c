/*
 * Passes values through unchanged toward the view. On the way back a null becomes the boxed long 0
 * (0L), and any other value is returned as is.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Brinotec.Modules.Adt.ViewModels;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Converters
{
  public class LongToNullConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null)
        return 0L;
      return value;
    }
  }
}
