/*
 * Shows an element only while the bound AdtViewMode equals the mode named by the converter
 * parameter, and only the WardBeds, Provider and Service modes can ever show it. It works one way
 * only: ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Brinotec.Modules.Adt.Converters
{
  public class AdtViewModeVisibilityConverter : IValueConverter
  {
    #region Implementation of IValueConverter

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var viewMode = (Model.AdtViewMode)value;
      var viewModeList = parameter.ToString();

      // Any other mode falls to default and collapses even when the parameter names it, so Order
      // with parameter "Order" stays collapsed. The value must be an AdtViewMode and the parameter
      // non-null.
      switch (viewMode)
      {
        case Model.AdtViewMode.WardBeds:
          if (Model.AdtViewMode.WardBeds.ToString().Equals(viewModeList)) { return Visibility.Visible; }
          break;
        case Model.AdtViewMode.Provider:
          if (Model.AdtViewMode.Provider.ToString().Equals(viewModeList)) { return Visibility.Visible; }
          break;
        case Model.AdtViewMode.Service:
          if (Model.AdtViewMode.Service.ToString().Equals(viewModeList)) { return Visibility.Visible; }
          break;
        default:
          return Visibility.Collapsed;
      }
      return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return null;
    }

    #endregion
  }
}
