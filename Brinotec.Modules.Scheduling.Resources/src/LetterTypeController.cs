/*
 * Exposes every letter type as a query that the caller can shape with OData options.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Brinotec.Modules.Scheduling.Models;
using  Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Documentation;

using System.Web.Http.OData;
using System.Web.Http.OData.Query;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class LetterTypeController : ApiController
    {
        private readonly IQueryRepository repository;

        public LetterTypeController(IQueryRepository repository)
        {
            this.repository = repository;    
        }



        /// GET api/LetterType
        /// <summary>
        /// Gets an IQueryable of letter type
        /// </summary>
        [Queryable]
        [ApiDoc("Gets an IQueryable of letter type")]
        public IQueryable<LetterType>Get()
        {
            // Returns the repository query unfiltered; [Queryable] applies the caller's query
            // options, so any filtering, sorting or paging of letter types happens there.
            return repository.Query<LetterType>();
        }
    }
}
