/*
 * Returns one patient's benefits record, looked up directly by the patient's string ID.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class PatientBenefitsController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;

            public PatientBenefitsController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion
    
        [ApiDoc("Gets benefits for a patient by id from the BMW.PATIENT table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        [PatientLogging]
        public PatientBenefits Get(string id)
        {
            // The id is passed to GetById without numeric conversion, so it is used as whatever
            // key type PatientBenefits has. No listing or search action exists here.
            return repository.GetById<PatientBenefits>(id);
        }
    }
}
