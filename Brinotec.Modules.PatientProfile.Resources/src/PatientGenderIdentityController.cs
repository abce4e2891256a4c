/*
 * Returns the GenderIdentities record for the given string id by delegating to the repository's
 * GetById. No checks happen here, so the result for an unknown id is whatever GetById returns.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class PatientGenderIdentityController : ApiController
    {
        private readonly IQueryRepository repository;

        public PatientGenderIdentityController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [ApiDoc("Gets an Patient Gender Identity by id from the AgPatientGenderIdentityView view")]
        [ApiParameterDoc("id", "Patient_Gender_Identity_Id IEN")]
        public Models.GenderIdentities Get(string id)
        {
            return repository.GetById<Models.GenderIdentities>(id);
        }
    }
}
