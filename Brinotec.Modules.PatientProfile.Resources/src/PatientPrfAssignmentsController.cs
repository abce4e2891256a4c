/*
 * Web API endpoint that lists the PRF assignments belonging to one patient, selected by patient ID
 * through the injected query repository.
 */
namespace Brinotec.Modules.PatientProfile.Resources
{
    using System.Linq;
    using System.Web.Http;
    using Brinotec.Infrastructure.Channels;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Modules.PatientProfile.Models;

    public class PatientPrfAssignmentsController : ApiController
    {
        private readonly IQueryRepository repository;

        public PatientPrfAssignmentsController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [PatientLogging]
        [Queryable]
        public IQueryable<PrfAssignment> Get(string id)
        {
            // The query is neither ordered nor evaluated here. An unknown patient ID yields an
            // empty sequence.
            return this.repository.Query<PrfAssignment>().Where(x => x.Patient.ID == id);
        }
    }
}
