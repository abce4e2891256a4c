/*
 * Returns the record flag assignments for one patient as a deferred query filtered by patient id.
 * OData options are applied by the Queryable attribute.
 */
namespace Brinotec.Common.Resources
{
    using System.Linq;
    using System.Web.Http;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Infrastructure.Domain;

    /// <summary>
    /// Encapulates set of operations on a patient record flags from the BMW.PATIENT.RECORD.FLAGS table
    /// </summary>
    public class PatientRecordFlagsController : ApiController
    {
        /// <summary>
        /// The repository is a public settable property rather than a private field, so code
        /// outside the class can replace it after construction.
        /// </summary>
        public IQueryRepository Repository { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientRecordFlagsController" /> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        public PatientRecordFlagsController(IQueryRepository repository)
        {
            this.Repository = repository;
        }

        #region Get methods

        /// <summary>
        /// Gets an IQueryable of patient record flags from the BMW.PRF_ASSIGNMENT table
        /// </summary>
        /// <param name="id">The VA_PATIENT IEN</param>
        /// <returns>The requested IQueryable of active patient records flags</returns>
        [Queryable]
        [ApiDoc("Gets an IQueryable of patient record flags from the BMW.PRF_ASSIGNMENT table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        public IQueryable<PatientRecordFlag> Get(string id)
        {
            // Patient.ID is compared to the id as an exact string, with no trimming or conversion,
            // so an id formatted differently returns no rows.
            return this.Repository.Query<PatientRecordFlag>().Where(x => x.Patient.ID == id);
        }
        #endregion
    }
}
