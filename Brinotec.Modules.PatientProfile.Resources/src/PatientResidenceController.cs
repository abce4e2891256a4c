/*
 * Returns every PatientResidence row as a List, materialized with ToList. There is no id, search
 * or paging input, so each call reads the full set from the repository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class PatientResidenceController : ApiController
    {
        private readonly IQueryRepository repository;

        public PatientResidenceController(IQueryRepository queryRepository)
        {
            repository = queryRepository;
        }

        public List<Models.PatientResidence> Get()
        {
            return repository.Query<Models.PatientResidence>().ToList();
        }
    }
}
