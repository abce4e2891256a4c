/*
 * Returns a single guarantor looked up by its string ID.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class GuarantorController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;

            public GuarantorController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion
    
        [ApiDoc("Get a guarantor by id from the BMW.GUARANTOR_9000043C9000043_0101 table")]
        [ApiParameterDoc("id", "BMW.GUARANTOR_9000043C9000043_0101 IEN")]
        [PatientLogging]
        public Guarantor Get(string id)
        {            
            // Unlike the coverage type and employer group lookups, the id goes to GetById as a
            // string with no numeric conversion. Malformed text is therefore not rejected here.
            return repository.GetById<Guarantor>(id);
        }        
    }
}
