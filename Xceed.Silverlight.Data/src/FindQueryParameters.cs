/*
 * Bundles the sort, optional filter and find requests for a find query. It throws
 * DataInternalException when there are more find values than sort descriptions.
 */
using System;

namespace Xceed.Silverlight.Data
{
  public struct FindQueryParameters
  {
    internal FindQueryParameters( SortRequest sort, FilterRequest filter, FindRequest find )
      : this()
    {
      if( sort == null )
        throw new ArgumentNullException( "sort" );
      if( find == null )
        throw new ArgumentNullException( "find" );

      if( sort.SortDescriptions.Count < find.Values.Count )
        throw new DataInternalException();

      this.Sort = sort;
      this.Filter = filter;
      this.Find = find;
    }

    public SortRequest Sort { get; private set; }
    
    public FilterRequest Filter { get; private set; }
    
    public FindRequest Find { get; private set; }
  }
}
