/*
 * Serves person lookups as a composable query that the OData Queryable attribute can further
 * filter and page before it is executed.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.OData.Query;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Common.Resources
{
    public class PersonController : ApiController
    {
        public PersonController(IQueryRepository repository)
        {
            Repository = repository;
        }

        public IQueryRepository Repository { get; set; }

        [HttpGet, Queryable, ApiDoc("Gets an IQueryable of person from the BMW.PERSON table"),
        ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<Person> Search(string search)
        {
            // The sentinel "~all" returns everyone sorted by name. Any other value is upper-cased
            // and prefix-matched, so "smi" finds "SMITH", and that branch adds no ordering of its
            // own.
            return  search != "~all"
                ? from records in Repository.Query<Person>()
                  where records.Name.StartsWith(search.ToUpper())
                  select records
                : from records in Repository.Query<Person>()
                  orderby records.Name
                  select records;
            
        }

    }
}
