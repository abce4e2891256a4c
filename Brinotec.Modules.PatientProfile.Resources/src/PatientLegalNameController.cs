/*
 * Returns the PatientNameChanges record for a string id through the repository's GetById. The
 * controller adds no validation, so a missing id yields whatever GetById gives back.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class PatientLegalNameController : ApiController
    {
        private readonly IQueryRepository repository;

        public PatientLegalNameController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [ApiDoc("Gets an Patient Legal Alias by id from the BMW.Patient_Name_Changes table")]
        [ApiParameterDoc("id", "Patient_Name_Changes IEN")]
        public Models.PatientNameChanges Get(string id)
        {
            return repository.GetById<Models.PatientNameChanges>(id);
        }
    }
}
