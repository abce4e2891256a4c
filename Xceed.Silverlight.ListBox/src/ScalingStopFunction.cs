/*
 * Maps a progression percentage to a scaling factor by linear interpolation between the
 * ScalingStops around it, after sorting them by Offset.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.ListBox
{
  internal class ScalingStopFunction : IScalingFunction
  {
    internal ScalingStopFunction()
    {
      this.ScalingStops = new ObservableCollection<ScalingStop>();
    }

    internal ObservableCollection<ScalingStop> ScalingStops { get; set; }

    private double ApplyLinearInterpolation( double x, double x1, double x2, double y1, double y2 )
    {
      double h = x2 - x1;
      // Two stops at the same offset would divide by zero, so the first factor is returned
      // instead.
      if( h == 0 )
        return y1;

      double k = ( y2 - y1 ) / h;
      double n = y1 - ( k * x1 );
      return ( k * x ) + n;
    }

    #region IScalingFunction Members

    /// <summary>
    /// Fewer than two stops give 1, and outside the stops the nearest pair is extended linearly.
    /// Example: stops (0, 1), (0.5, 2), (1, 1) with percentage 75 give x 0.75, the pair from 0.5 to
    /// 1, slope -2 and factor 1.5.
    /// </summary>
    double IScalingFunction.GetScalingFactor( int percentage, bool forcedInViewport, bool isGroupDataItem )
    {
      if( this.ScalingStops.Count <= 1 )
      {
        return 1;
      }

      double x = ( double )percentage / 100;
      List<ScalingStop> orderedScalingStops = this.ScalingStops.OrderBy( stop => stop.Offset ).ToList();
      ScalingStop stopA = orderedScalingStops[ 0 ];
      ScalingStop stopB = orderedScalingStops[ 1 ];

      for( int i = 2, length = orderedScalingStops.Count; i < length; i++ )
      {
        if( x <= stopB.Offset )
          break;

        stopA = stopB;
        stopB = orderedScalingStops[ i ];
      }

      // We want to find the corresponding Y for an
      // X interval between stops.
      return ApplyLinearInterpolation( stopA.Offset + ( x - stopA.Offset ), stopA.Offset, stopB.Offset, stopA.ScalingFactor, stopB.ScalingFactor );
    }

    #endregion
  }
}
