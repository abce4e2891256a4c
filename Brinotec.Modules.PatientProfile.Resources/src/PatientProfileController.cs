/*
 * Serves one patient's profile over Web API. The injected query repository does the only work, a
 * single GetById lookup per request, and the PatientLogging attribute is applied.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Resources
{
    /// <summary>
    /// Returns the profile view row for one patient id, passed through unchanged.
    /// </summary>
    public class PatientProfileController : ApiController
    {
        readonly IQueryRepository repository;
        public PatientProfileController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [ApiDoc("Gets patient demographics by id from the BMW.AG_PATIENT_PROFILE_VIEW table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        [PatientLogging]
        public PatientsProfile Get(string id)
        {
            // The id string goes to GetById unparsed, and the row is returned typed as
            // PatientsProfile.
            return repository.GetById<PatientsProfile>(id);
        }
    }
}
