/*
 * Serves a patient's resource sequence items. Both actions build the same repository query,
 * filtered on the patient's ID, and return it without running it, so further filtering or paging
 * composes onto it before the data source is read.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class AlternateResourceDetailController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;

            public AlternateResourceDetailController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion
    
        [Queryable]
        [ApiDoc("Gets an IQueryable of insurance sequence by patient id from the AG_ALTERNATE_RESOURCE_DETAIL_VIEW table")]
        [ApiParameterDoc("id", "PATIENT IEN")]
        [PatientLogging]
        public IQueryable<ResourceSequenceItem> Get(string id)
        {            
            return repository.Query<ResourceSequenceItem>().Where(x => x.Patient.ID == id);
        }

        [Queryable]          
        [HttpGet]
        public IQueryable<ResourceSequenceItem> Search(string search)
        {
            // Same filter as Get, reached through an explicit HttpGet action whose parameter is
            // named search. The value is compared to the patient ID exactly as received, with no
            // decoding or trimming.
            return repository.Query<ResourceSequenceItem>().Where(x => x.Patient.ID == search);
        }
    }
}
