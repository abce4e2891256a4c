/*
 * Exposes every letter as a query that the caller can shape with OData options.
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
    public class LetterController : ApiController
    {
        private readonly IQueryRepository repository;

        public LetterController(IQueryRepository repository)
        {
            this.repository = repository;    
        }



        /// GET api/Letter
        /// <summary>
        /// Gets an IQueryable of letters
        /// </summary>
        [Queryable]
        [ApiDoc("Gets an IQueryable of letters")]
        public IQueryable<Letter>Get()
        {
            // Returns the repository query unfiltered; [Queryable] applies the caller's query
            // options to it, so filtering, sorting and paging happen there rather than here.
            return repository.Query<Letter>();
        }
    }
}
