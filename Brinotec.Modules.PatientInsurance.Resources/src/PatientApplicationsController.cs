/*
 * Exposes all patient applications as a query with no filter of its own.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class PatientApplicationsController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;

            public PatientApplicationsController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion
    
        [Queryable]
        [ApiDoc("Gets an IQueryable of patient applications from the BMW.AG_PATIENT_APPLICATIONS_VIEW table")]
        [PatientLogging]
        public IQueryable<PatientApplication> Get()
        {
            // The repository query selects every application. Any narrowing to a patient or a page
            // must be composed onto it after it returns.
            return repository.Query<PatientApplication>();
        }
    }
}
