/*
 * Hides a chart action control once the bound action list already holds an action of the type
 * named by the parameter, and shows it otherwise. A missing list or a missing parameter shows the
 * control.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Brinotec.Modules.Adt.ViewModels;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Converters
{
  public class ChartActionVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null || parameter == null)
        return Visibility.Visible;

      var actions = value as ObservableCollection<ChartAction>;
      // Parsing ignores case, and a parameter that names no ChartActionType member throws. The
      // value must be an ObservableCollection<ChartAction>.
      var actionType = (ChartActionType)Enum.Parse(typeof(ChartActionType), parameter.ToString(), true);
        
      return actions.FirstOrDefault(x => x.ActionType == actionType) != null ?
        Visibility.Collapsed :
        Visibility.Visible;
     }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return null;
    }
  }
}
