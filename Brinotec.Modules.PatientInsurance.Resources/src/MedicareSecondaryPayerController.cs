/*
 * Exposes the full MSP patient set as a query with no filter of its own.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class MedicareSecondaryPayerController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;

            public MedicareSecondaryPayerController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion
        
        [ApiDoc("Gets an IQueryable of msp patient from the BMW.MSP_PATIENT table")]
        [PatientLogging]
        public IQueryable<MspPatient> Get()
        {
            // There is no id parameter, so every row is included unless the query is narrowed
            // after it returns. Nothing here limits the size of the result.
            return repository.Query<MspPatient>();
        }
    }
}
