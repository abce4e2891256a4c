/*
 * Turns an ADTStatus into display text by passing its enum name through SplitCamelCase, and hands
 * values back unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Brinotec.Client.Infrastructure.Extensions;

namespace Brinotec.Modules.Adt.Converters
{
  public class ADTStatusConverter : IValueConverter
  {
    #region Implementation of IValueConverter

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Any value that is not an ADTStatus is shown as All.
      var adtStaus = value is Model.ADTStatus ? (Model.ADTStatus)value : Model.ADTStatus.All;
      return adtStaus.ToString().SplitCamelCase();
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The text is returned as it is rather than parsed, so a two-way binding would get a string,
      // not an ADTStatus.
      return value;
    }

    #endregion
  }
}
