/*
 * Wraps a non-null FindResult; the result itself is visible only inside the assembly.
 */
using System;

namespace Xceed.Silverlight.Data
{
  public sealed class FindQueryResult
  {
    public FindQueryResult( FindResult result )
    {
      if( result == null )
        throw new ArgumentNullException( "result" );

      this.Result = result;
    }

    internal FindResult Result { get; private set; }
  }
}
