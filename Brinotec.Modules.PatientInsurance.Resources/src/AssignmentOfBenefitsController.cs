/*
 * Returns one patient's assignment-of-benefits records as a deferred query, with the most recently
 * obtained assignment first.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class AssignmentOfBenefitsController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;

            public AssignmentOfBenefitsController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion
    
        [Queryable]
        [ApiDoc("Gets an IQueryable of assignment of benefits from the BMW.ASSIGN_BENEFITS_OBTAINED_DATE_9000001C9000001_71 table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        [PatientLogging]
        public IQueryable<AssignmentOfBenefits> Get(string id)
        {            
            // The patient filter is applied before the descending sort on the obtained date. An id
            // with no records yields an empty sequence rather than an error, and nothing runs
            // until the result is enumerated.
            return repository.Query<AssignmentOfBenefits>().Where(p => p.Patient.ID == id).OrderByDescending(x => x.AssignBenefitsObtainedDate);
        }
    }
}
