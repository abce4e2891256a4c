/*
 * Returns PWH Type records, optionally narrowed to those whose Name contains the search text,
 * ignoring case. The [Queryable] attribute lets Web API apply the client's OData options to the
 * returned query.
 */
using System;
using System.Linq;
using System.Web.Http;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Common.Resources
{
    /// <summary>
    /// Query operations for PWH Types
    /// </summary>
    public class PwhTypeController : ApiController
    {
    	private readonly IQueryRepository repository;
    	public PwhTypeController(IQueryRepository repository)
    	{
    		this.repository = repository;
    	}
    
    	/// <summary>
    	/// Gets an IQueryable of PWH Type
    	/// </summary>
    	/// <returns>An IQueryable of PWH Type</returns>
    	[Queryable]
        [HttpGet]
        [ApiDoc("Gets an IQueryable of PWH Type from the bmw.health_summary_pwh_type table")]
        [ApiParameterDoc("search", "Two of more character string")]
    	public IQueryable<PwhType> Search(string search)
    	{
            // The query stays deferred, so the filter and any OData options are composed before it
            // executes.
            var data = repository.Query<PwhType>();
            // A null, empty or ~all search leaves the query unfiltered. Otherwise "lin" matches a
            // Name of "Baseline", since both sides are upper-cased.
            if (!String.IsNullOrEmpty(search) && search != "~all")
                data = data.Where(x => x.Name.ToUpper().Contains(search.ToUpper()));
            return data;
    	}
    }
}
