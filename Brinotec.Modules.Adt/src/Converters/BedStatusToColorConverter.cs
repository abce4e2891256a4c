/*
 * Picks a brush for a bed tile by checking its state in order: an admission wins over
 * out-of-service, and out-of-service wins over available. The colours are the same ARGB values
 * that AdtStateViewModel gives its status categories, and each call builds a new brush.
 */
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Shared.Models;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Brinotec.Modules.Adt.Converters
{
  public class BedStatusToColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {     

      if (value != null && value is BedWrapper)
      {
        var selectedBed = value as BedWrapper;

        // Check if Bed is occupied
        if (selectedBed.AdmissionData != null)
        {         
          // Only a true IsObservation gives the observation colour; every other occupied bed gets
          // the occupied colour.
          if (selectedBed.AdmissionData.CurrentFacilityTreatingSpecialty.IsObservation == true)
          {
            return new SolidColorBrush(Color.FromArgb(255, 174, 144, 55));
          }
          else
          {
            return new SolidColorBrush(Color.FromArgb(255, 78, 118, 162));
          }
        }
        // Else check if Out of Service
        else if (selectedBed.CurrentlyOutOfService)
        {
          return new SolidColorBrush(Color.FromArgb(255, 148, 82, 80));
        }
        // Else return default One
        else
        {
          return new SolidColorBrush(Color.FromArgb(255, 62, 83, 41));
        }
      }

      // Null, or any value that is not a BedWrapper, yields no brush.
      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return null;
    }
  }
}
