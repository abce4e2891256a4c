/*
 * Serves access types from the query repository. Get looks one up by its numeric id, and Search
 * returns a name-filtered queryable that the Queryable attribute lets callers refine further.
 */
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.Scheduling.Models;
using System;
using System.Linq;
using System.Web.Http;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class AccessTypeController : ApiController
    {
        private readonly IQueryRepository repository;

        public AccessTypeController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        ///     returns an access type by IEN
        /// </summary>
        [ApiDoc("Gets an access type by id from the BMW.BSDX_ACCESS_TYPE table")]
        [ApiParameterDoc("id", "BMW.BSDX_ACCESS_TYPE IEN")]
        public AccessType Get(string id)
        {
            // Convert.ToInt64 throws FormatException for a non-numeric id such as "abc", and turns
            // a null id into 0.
            return repository.GetById<AccessType>(Convert.ToInt64(id));
        }

        /// <summary>
        ///     Returns an IQueryable of access types that match some string input.
        /// </summary>
        [ApiDoc("Gets an IQueryable of access types by name from the BMW.BSDX_ACCESS_TYPE table")]
        [ApiParameterDoc("search", "Two of more character string")]
        [Queryable]
        [HttpGet]
        public IQueryable<AccessType> Search(string search)
        {
            search = DataEncoder.DecodeParameter(search);
            // The whole table is returned only for the explicit "~all" token, so input that is
            // blank after decoding is rejected.
            if (String.IsNullOrWhiteSpace(search))
            {
                throw new ArgumentNullException();
            }
            var result = repository.Query<AccessType>();
            // The "~all" check uses the untrimmed text, while the name filter trims and
            // upper-cases it: "  abc " matches names containing "ABC", but " ~all" searches for
            // "~ALL".
            return search == "~all"
                ? result
                : result.Where(x => x.Name.Contains(search.Trim().ToUpper()));
        }
    }
}
