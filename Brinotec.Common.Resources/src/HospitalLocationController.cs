/*
 * Searches hospital locations by a case-insensitive substring of the name. The query is returned
 * unexecuted, so the Queryable attribute can add any OData options from the request before it
 * runs.
 */
namespace Brinotec.Common.Resources
{
    using System.Linq;
    using System.Web.Http;
    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Domain;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Repository;

    /// <summary>
    /// Encapulates set of operations on a BMW.HOSPITAL_LOCATION entity
    /// </summary>
    public class HospitalLocationController : ApiController
    {
        /// <summary>
        /// The query repository
        /// </summary>
        private readonly IQueryRepository repository;

        /// <summary>
        /// Initializes a new instance of the <see cref="HospitalLocationController" /> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        public HospitalLocationController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        #region GET methods

        /// <summary>
        /// Gets an IQueryable of hospital location from the BMW.HOSPITAL_LOCATION table
        /// </summary>
        /// <param name="search">Two of more character string</param>
        /// <returns>
        /// An IQueryable of hospital location
        /// </returns>
        [Queryable]
        [HttpGet]
        [ApiDoc("Gets an IQueryable of hospital location from the BMW.HOSPITAL_LOCATION table")]
        [ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<HospitalLocation> Search(string search)
        {
            // A null or empty term and "~all" both return every location, unfiltered.
            var result = repository.Query<HospitalLocation>();

            if (!string.IsNullOrEmpty(search) && search != "~all")
            {
                // Both the name and the term are upper-cased, so "clinic" matches "Main CLINIC".
                result = result.Where(x => x.Name.ToUpper().Contains(search.ToUpper()));
            }

            return result;
        }
        #endregion
    }
}
