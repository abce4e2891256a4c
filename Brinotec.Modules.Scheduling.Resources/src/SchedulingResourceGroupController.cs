/*
 * Reads scheduling resource groups, either one by numeric id or through a name search in which
 * ~all returns every group. [Queryable] on the search lets callers add OData options.
 */
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Models;
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class SchedulingResourceGroupController : ApiController
    {
        private readonly IQueryRepository repository;

        public SchedulingResourceGroupController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Gets a schedling resource group by id from the BMW.BSDX_RESOURCE_GROUP table
        /// </summary>
        /// <param name="id">BSDX_RESOURCE_GROUP IEN</param>
        [ApiDoc("Gets a schedling resource group by id from the BMW.BSDX_RESOURCE_GROUP table")]
        [ApiParameterDoc("id" , "BSDX_RESOURCE_GROUP IEN")]
        public SchedulingResourceGroup Get(string id)
        {
            // Convert.ToInt64 throws FormatException for non-numeric id text and OverflowException
            // for values outside the 64-bit range.
            return repository.GetById<SchedulingResourceGroup>(Convert.ToInt64(id));
        }

        /// <summary>
        /// Search for a resource group by name from the BMW.BSDX_RESOURCE_GROUP table
        /// </summary>
        /// <param name="search">Two of more character string</param>
        [Queryable]
        [HttpGet]
        [ApiDoc("Search for a resource group by name from the BMW.BSDX_RESOURCE_GROUP table")]
        [ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<SchedulingResourceGroup> Search(string search)
        {
            // Decoding happens before the blank check, so only the decoded value is validated.
            search = Brinotec.Infrastructure.Util.DataEncoder.DecodeParameter(search);
            if (string.IsNullOrWhiteSpace(search))
                throw new ArgumentNullException();

            // Name matching upper-cases both sides, so it ignores case and finds the text anywhere
            // in the name; ~all returns the repository query unfiltered.
            return search == "~all"
                ? repository.Query<SchedulingResourceGroup>()
                : repository.Query<SchedulingResourceGroup>().Where(x => x.Name.ToUpper().Contains(search.ToUpper()));
        }
    }
}
