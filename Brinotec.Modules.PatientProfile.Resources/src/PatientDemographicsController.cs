/*
 * Serves one patient's demographics over Web API. The query repository is injected through the
 * constructor, and each request makes a single GetById lookup with the PatientLogging attribute
 * applied.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Resources
{
    /// <summary>
    /// Returns the demographics view row for one patient id, passed through unchanged.
    /// </summary>
    public class PatientDemographicsController : ApiController
    {
        readonly IQueryRepository patientRepository;
        public PatientDemographicsController(IQueryRepository patientRepository)
        {
            this.patientRepository = patientRepository;
        }

        [ApiDoc("Gets patient demographics by id from the BMW.AG_PATIENT_DEMOGRAPHICS_VIEW table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        [PatientLogging]
        public PatientDemographics Get(string id)
        {
            // The id string is passed to GetById as it is, with no parsing or checking here.
            return patientRepository.GetById<PatientDemographics>(id);
        }

    }
}
