/*
 * Returns the LegalSexDetails record for a string id through the repository's GetById. No
 * filtering or validation happens here, and an unknown id gets whatever GetById returns.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class PatientLegalSexController : ApiController
    {
        private readonly IQueryRepository repository;

        public PatientLegalSexController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [ApiDoc("Gets an Patient Gender Identity by id from the AgPatientGenderIdentityView view")]
        [ApiParameterDoc("id", "Patient_Legal_Sex_Id RowId")]
        public Models.LegalSexDetails Get(string id)
        {
            return repository.GetById<Models.LegalSexDetails>(id);
        }
    }
}
