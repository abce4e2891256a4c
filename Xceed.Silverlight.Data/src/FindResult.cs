/*
 * Describes where a find landed: Found gives the index of a match, and NotFound gives the closest
 * index with IsMatch false. Both reject negative indexes through the private constructor.
 */
using System;

namespace Xceed.Silverlight.Data
{
  public sealed class FindResult
  {
    private FindResult( Int64 index, Boolean isMatch )
    {
      if( index < 0L )
        throw new ArgumentException( "The value must be greater than or equal to zero.", "index" );      
      
      this.Index = index;
      this.IsMatch = isMatch;
    }

    public Int64 Index { get; private set; }
    
    public Boolean IsMatch { get; private set; }

    public static FindResult Found( Int64 index )
    {
      return new FindResult( index, true );
    }

    public static FindResult NotFound( Int64 closestIndex )
    {
      return new FindResult( closestIndex, false );
    }
  }
}
