/*
 * Returns the site-specific mandatory field rows for one institution by matching on a composite
 * string ID. OData options are left to the Queryable attribute.
 */
namespace Brinotec.Common.Resources
{
    using System.Linq;
    using System.Web.Http;
    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Repository;

    /// <summary>
    /// Encapulates set of operations on site specfic mandatory fields from 9009061_9009061_11.
    /// </summary>
    public class MandatoryFieldSiteController : ApiController
    {
        /// <summary>
        /// The repository.
        /// </summary>
        private readonly IQueryRepository repository;

        /// <summary>
        /// Initializes a new instance of the <see cref="MandatoryFieldSiteController" /> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        public MandatoryFieldSiteController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        #region GET methods

        /// <summary>
        /// Gets an IQueryable of site specfic mandatory fields from the MANDATORY_FIELDS_SITE_9009061C9009061_11 table
        /// </summary>
        /// <param name="id">The INSTITUTION IEN.</param>
        /// <returns>
        /// The requested IQueryable of site specfic mandatory fields
        /// </returns>
        [Queryable]
        [ApiDoc("Gets an IQueryable of site specfic mandatory fields from the MANDATORY_FIELDS_SITE_9009061C9009061_11 table")]
        [ApiParameterDoc("id", "INSTITUTION IEN")]
        public IQueryable<MandatoryFieldsSite> Get(string id)
        {
            // Row IDs begin with the institution id followed by "||". So id "5" matches "5||..."
            // but not "55||...", because the separator stops a shorter id from matching a longer
            // one. A null id makes the prefix just "||".
            return this.repository.Query<MandatoryFieldsSite>().Where(x => x.ID.StartsWith(id + "||"));
        }
        #endregion
    }
}
