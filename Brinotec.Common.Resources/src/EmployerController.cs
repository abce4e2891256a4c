/*
 * Looks up employers by id, or by a search term. Search decodes the term, then handles two cases.
 * For "~all" it returns every employer sorted by name. Otherwise it builds an in-memory list of
 * name-prefix and exact-abbreviation matches and sets each item's DisplayName. In both cases the
 * OData filter, orderby, skip and top options are then applied by hand, in that order. Since the
 * method takes ODataQueryOptions directly, only those four options take effect.
 */
namespace Brinotec.Common.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Http;
    using System.Web.Http.OData.Query;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Infrastructure.Util;

    /// <summary>
    /// Encapulates set of employer validation operations on a BMW.EMPLOYER entity
    /// </summary>
    public class EmployerController : ApiController
    {
        /// <summary>
        /// The repository.
        /// </summary>
        private readonly IQueryRepository repository;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmployerController" /> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        public EmployerController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        #region GET methods

        /// <summary>
        /// Gets an employer by id from the BMW.EMPLOYER table
        /// </summary>
        /// <param name="id">The EMPLOYER IEN</param>
        /// <returns>The requested employer</returns>
        [ApiDoc("Gets an employer by id from the BMW.EMPLOYER table")]
        [ApiParameterDoc("id", "EMPLOYER IEN")]
        public Employer Get(long id)
        {
            // The numeric id goes straight to the repository. What comes back for an unknown id is
            // decided by the repository.
            return this.repository.GetById<Employer>(id);
        }

        /// <summary>
        /// Gets an IQueryable of the employer from the BMW.EMPLOYER table
        /// </summary>
        /// <param name="search">Two of more character string</param>
        /// <returns>
        /// An IQueryable of employers that contain the search criteria
        /// </returns>
        [HttpGet]
        [ApiDoc("Gets an IQueryable of the employer from the BMW.EMPLOYER table on Start With Name or exact Abbreviation")]
        [ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<Employer> Search(ODataQueryOptions options, string search)
        {
            // The term is decoded first, so the "~all" check and all matching compare against the
            // decoded text.
            search = DataEncoder.DecodeParameter(search);

            if (search == "~all")
            {
                //order results by name and alpanumeric issues when ~all
                IQueryable<Employer> result1 = this.repository.Query<Employer>().OrderBy(x => x.Name).AsQueryable();

                // The options run in the order Filter, OrderBy, Skip, Top, so paging happens after
                // sorting. A client orderby replaces the name ordering set above, because LINQ
                // OrderBy does not chain.
                if (options.Filter != null)
                {
                    result1 = (IQueryable<Employer>)options.Filter.ApplyTo(result1, new ODataQuerySettings());
                }

                if (options.OrderBy != null)
                {

                    result1 = options.OrderBy.ApplyTo<Employer>(result1);
                }

                if (options.Skip != null)
                {
                    result1 = options.Skip.ApplyTo<Employer>(result1, new ODataQuerySettings());
                }

                if (options.Top != null)
                {
                    result1 = options.Top.ApplyTo<Employer>(result1, new ODataQuerySettings());
                }

                return result1;
            }
            
            IQueryable<Employer> response;

            // The name test upper-cases only the term, not the stored name, so it finds names
            // stored in upper case. The term is trimmed for the name test but not for the exact
            // abbreviation test.
            response = (search == "~all") ?  repository.Query<Employer>().OrderBy(x => x.Name) : repository.Query<Employer>().Where(x => x.Name.StartsWith(search.Trim().ToUpper()) || x.Abbreviation.Equals(search.ToUpper()));
            
            //orders search results by name
            List<Employer> result = response.Where(x => x.Name.ToUpper().StartsWith(search.ToUpper())).OrderBy(x =>  x.Name).ToList();
            // Name-prefix matches come first, in name order. The remaining rows, which are
            // abbreviation-only matches, are appended in query order. For example, searching "ab"
            // finds ABLE CO by name and ACME by abbreviation AB; the result is ABLE CO, then ACME.
            result.AddRange(response.Where(x => !result.Contains(x)));
            
            if (search == "~all")
            {
                result.ForEach(x => { x.DisplayName = x.Name; });
            }
            else
            {
                // Rows matched by name show just the name. Abbreviation-only rows get the
                // upper-cased term and two spaces in front, giving "AB  ACME" in the example
                // above.
                result.ForEach(x => { x.DisplayName = x.Name.StartsWith(search.ToUpper()) ? x.Name : search.ToUpper() + "  " + x.Name; });
            }

            // From here on, the query options run over the in-memory list with LINQ to Objects,
            // not against the database.
            IQueryable<Employer> result2 = result.AsQueryable();

            if (options.Filter != null)
            {
                result2 = (IQueryable<Employer>)options.Filter.ApplyTo(result2, new ODataQuerySettings());
            }

            if (options.OrderBy != null)
            {
                result2 = options.OrderBy.ApplyTo<Employer>(result2);
            }

            if (options.Skip != null)
            {
                result2 = options.Skip.ApplyTo<Employer>(result2, new ODataQuerySettings());
            }

            if (options.Top != null)
            {
                result2 = options.Top.ApplyTo<Employer>(result2, new ODataQuerySettings());
            }

            return result2;
        }
        #endregion
    }
}
