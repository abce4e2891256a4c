/*
 * Gathers, for one patient id, that patient's MigrantWorker rows and Homeless rows into a single
 * MigrantHomelessStatus result. The action carries the [PatientLogging] attribute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class MigrantHomelessStatusController : ApiController
    {
        private readonly IQueryRepository repository;
        public MigrantHomelessStatusController(IQueryRepository repository)
        {
            this.repository = repository;
        }


        [ApiDoc("Gets patient migrant and homeless status")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        [PatientLogging]
        public MigrantHomelessStatus Get(string id)
        {
             // Both queries stay deferred until the List constructors below enumerate them. Each
             // list is empty when the patient has no matching rows.
             var migrant = repository.Query<MigrantWorker>().Where(x => x.Patient.ID == id);
             var homelessStatus = repository.Query<Homeless>().Where(x => x.Patient.ID == id);

             return new MigrantHomelessStatus()
             {
                 MigrantWorker = new List<MigrantWorker>(migrant),
                 Homeless = new List<Homeless>(homelessStatus)
             };
        }
         
    }
}
