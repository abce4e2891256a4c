/*
 * Translates between the current AdtViewMode and a per-control boolean, where the converter
 * parameter names the mode that control stands for. Convert reports whether the bound mode equals
 * that named mode, and ConvertBack turns a selected control back into its mode. Several controls
 * bound two-way to one mode property therefore act as a single choice.
 */
using System;
using System.Windows.Data;
using Brinotec.Modules.Adt.Model;

namespace Brinotec.Modules.Adt.Converters
{
  public class AdtViewModeSelectionConverter : IValueConverter
  {
    #region Implementation of IValueConverter

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The value must be an AdtViewMode and the parameter non-null, or the cast and ToString
      // fail.
      var viewMode = (AdtViewMode)value;
      var viewModeList = parameter.ToString();

      // Each case compares the mode's own name with the parameter, so the result is true exactly
      // when they match: DischargeList with parameter "DischargeList" gives true, and with "List"
      // gives false. A mode without a case returns false.
      switch (viewMode)
      {
        case AdtViewMode.WardBeds:
          if (AdtViewMode.WardBeds.ToString().Equals(viewModeList)) { return true; }
          break;
        case AdtViewMode.IncompleteChart:
          if (AdtViewMode.IncompleteChart.ToString().Equals(viewModeList)) { return true; }
          break;
        case AdtViewMode.DaySurgery:
          if (AdtViewMode.DaySurgery.ToString().Equals(viewModeList)) { return true; }
          break;
        case AdtViewMode.Order:
          if (AdtViewMode.Order.ToString().Equals(viewModeList)) { return true; }
          break;
        case AdtViewMode.Provider:
          if (AdtViewMode.Provider.ToString().Equals(viewModeList)) { return true; }
          break;
        case AdtViewMode.Service:
          if (AdtViewMode.Service.ToString().Equals(viewModeList)) { return true; }
          break;
        case AdtViewMode.ADS:
          if (AdtViewMode.ADS.ToString().Equals(viewModeList)) { return true; }
          break;
        case AdtViewMode.List:
          if (AdtViewMode.List.ToString().Equals(viewModeList)) { return true; }
          break;
        case AdtViewMode.DischargeList:
          if (AdtViewMode.DischargeList.ToString().Equals(viewModeList)) { return true; }
          break;
        default:
          return false;
      }
      return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The value must be a boolean, because the unboxing cast throws on null or on any other
      // type.
      var isSelected = (Boolean)value;
      // A true value with a known mode name returns that mode, and a false value returns null. An
      // unrecognised parameter returns WardBeds whether or not the value is true.
      switch (parameter.ToString())
      {
        case "WardBeds":
          if (isSelected) { return AdtViewMode.WardBeds; }
          break;
        case "IncompleteChart":
          if (isSelected) { return AdtViewMode.IncompleteChart; }
          break;
        case "DaySurgery":
          if (isSelected) { return AdtViewMode.DaySurgery; }
          break;
        case "Order":
          if (isSelected) { return AdtViewMode.Order; }
          break;
        case "Provider":
          if (isSelected) { return AdtViewMode.Provider; }
          break;
        case "Service":
          if (isSelected) { return AdtViewMode.Service; }
          break;
        case "ADS":
          if (isSelected) { return AdtViewMode.ADS; }
          break;
        case "List":
          if (isSelected) { return AdtViewMode.List; }
          break;
        case "DischargeList":
          if (isSelected) { return AdtViewMode.DischargeList; }
          break;
        default:
          return AdtViewMode.WardBeds;
      }
      return null;
    }

    #endregion
  }
}
