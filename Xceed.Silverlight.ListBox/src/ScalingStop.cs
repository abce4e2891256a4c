/*
 * Pairs an offset with a scaling factor and orders instances by Offset through an explicit
 * IComparable; comparing with anything else, including null, throws InvalidOperationException.
 */
using System;

namespace Xceed.Silverlight.ListBox
{
  public class ScalingStop : IComparable
  {
    public Double Offset { get; set; }
    public Double ScalingFactor { get; set; }

    int IComparable.CompareTo( object obj )
    {
      ScalingStop other = obj as ScalingStop;

      if( other == null )
      {
        throw new InvalidOperationException( "Cannot compare ScalingStop with a type other than ScalingStop." );
      }

      if( this.Offset == other.Offset )
      {
        return 0;
      }

      if( this.Offset < other.Offset )
      {
        return -1;
      }

      return 1;
    }
  }
}
