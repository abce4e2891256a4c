/*
 * Web API endpoint that returns one PRF assignment by its numeric ID, read through the injected
 * query repository.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class PatientPrfAssignmentController : ApiController
    {
        private readonly IQueryRepository repository;

        public PatientPrfAssignmentController(IQueryRepository repository)
        {
            this.repository = repository;
        }
        
        [PatientLogging]
        public PrfAssignment Get(long id)
        {
            // FirstOrDefault yields null when no assignment has this ID, so the action returns
            // null instead of throwing.
            return repository.Query<PrfAssignment>().FirstOrDefault(x => x.ID == id);
        }
    }
}
