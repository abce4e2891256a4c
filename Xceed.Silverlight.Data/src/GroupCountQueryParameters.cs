/*
 * Bundles the requests for a group-count query. The sort request is required and must have at
 * least one description. The jump and filter-group requests are optional, but neither may hold
 * more values than there are sort descriptions, otherwise DataInternalException is thrown. The
 * filter, skip and take requests are stored unchecked and may be null.
 */
using System;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  public struct GroupCountQueryParameters
  {
    internal GroupCountQueryParameters( SortRequest sort, FilterRequest filter, JumpRequest jump, FilterGroupRequest filterGroup, 
                                        SkipRequest skipRequest, TakeRequest takeRequest )
      : this()
    {
      if( sort == null )
        throw new ArgumentNullException( "sort" );
      if( sort.SortDescriptions.Count <= 0 )
        throw new ArgumentException( "The sort request must contains at least one SortDescription.", "sort" );
      
      if( ( jump != null ) && ( sort.SortDescriptions.Count < jump.Values.Count ) )
        throw new DataInternalException();
      
      if( ( filterGroup != null ) && ( sort.SortDescriptions.Count < filterGroup.Values.Count ) )
        throw new DataInternalException();
      
      this.Sort = sort;
      this.Filter = filter;
      this.Jump = jump;
      this.FilterGroup = filterGroup;
      this.Skip = skipRequest;
      this.Take = takeRequest;
    }

    public SortRequest Sort { get; private set; }

    public FilterRequest Filter { get; private set; }

    public JumpRequest Jump { get; private set; }

    public FilterGroupRequest FilterGroup { get; private set; }

    public SkipRequest Skip { get; private set; }
    
    public TakeRequest Take { get; private set; }
  }
}
