/*
 * Fetches the flag entity for one patient by id in a single repository lookup.
 */
namespace Brinotec.Common.Resources
{
    using System.Web.Http;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Repository;

    /// <summary>
    /// Encapulates set of operations on an entity that notifies you if the patients record has been flagged
    /// </summary>
    public class PatientFlagsController : ApiController
    {
        /// <summary>
        /// The repository
        /// </summary>
        private readonly IQueryRepository repository;

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientFlagsController" /> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        public PatientFlagsController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        #region Get methods

        /// <summary>
        /// Gets an entity that notifies you if the patients record has been flagged
        /// </summary>
        /// <param name="id">The VA_PATIENT IEN</param>
        /// <returns>The requested IQueryable of active patient records flags</returns>
        [ApiDoc("Gets an entity that notifies you if the patients record has been flagged")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        public PatientFlags Get(string id)
        {
            // The id is passed as a string, without conversion. An unknown id gives whatever the
            // repository's GetById returns when nothing matches.
            return this.repository.GetById<PatientFlags>(id);
        }
        #endregion
    }
}
