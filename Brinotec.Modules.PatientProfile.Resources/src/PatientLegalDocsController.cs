/*
 * Web API endpoint that returns one legal-documents record, looked up by its id through the
 * injected query repository.
 */
namespace Brinotec.Modules.PatientProfile.Resources
{
    using System.Web.Http;

    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Modules.PatientProfile.Models;

    public class PatientLegalDocsController : ApiController
    {
        private readonly IQueryRepository repository;

        public PatientLegalDocsController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [ApiDoc("Gets an Patient Legal Docs by id from the BMW.Patients_legal_docs table")]
        [ApiParameterDoc("id", "Patients_legal_docs IEN")]
        public PatientsLegalDocs Get(string id)
        {
            // This action adds no filtering or null handling, so whatever GetById returns for an
            // unknown id goes straight to the caller.
            return this.repository.GetById<PatientsLegalDocs>(id);
        }
    }
}
