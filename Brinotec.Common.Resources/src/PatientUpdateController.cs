/*
 * Reports which patients in a set changed after a given moment. The route carries comma-separated
 * patient ids and a compact timestamp. Both are parsed, and a deferred query of change-tracking
 * rows is returned.
 */
namespace Brinotec.Common.Resources
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Web.Http;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Repository;

    /// <summary>
    /// Encapulates set of operations on the BMW.RPMS_FILES entity.
    /// </summary>
    public class PatientUpdateController : ApiController
    {
        /// <summary>
        /// The query repository.
        /// </summary>
        private readonly IQueryRepository queryRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientUpdateController" /> class.
        /// </summary>
        /// <param name="queryRepository">The repository.</param>
        public PatientUpdateController(IQueryRepository queryRepository)
        {
            this.queryRepository = queryRepository;
        }

        #region GET methods

        /// <summary>
        /// Checks the patient update.
        /// </summary>
        /// <param name="ids">The ids.</param>
        /// <param name="dateOfLastUpdate">The date of last update.</param>
        [HttpGet]
        [Route("PatientUpdate/CheckPatientUpdate/{ids}/{dateOfLastUpdate}")]
        public IQueryable<PatientChangeTracking> CheckPatientUpdate(string ids, string dateOfLastUpdate)
        {
            // The timestamp must be exactly fourteen digits in the form yyyyMMddHHmmss. Anything
            // else makes ParseExact throw FormatException.
            DateTime cdateOfLastUpdate = DateTime.ParseExact(dateOfLastUpdate, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            // Split keeps empty entries and does not trim, so "1,,2" yields an empty id that
            // matches nothing, and " 2" does not match "2".
            string[] patients = ids.Split(new char[]{','});

            // Only rows updated strictly after the given time are returned; a row updated at that
            // exact instant is left out.
            return this.queryRepository.Query<Brinotec.Common.Models.PatientChangeTracking>().Where(x => patients.Contains(x.ID) && x.DateTimeOfLastUpdate > cdateOfLastUpdate);
        }
        #endregion
    }
}
