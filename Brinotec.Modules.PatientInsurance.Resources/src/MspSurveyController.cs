/*
 * Returns a patient's most recent MSP surveys, at most three of them.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class MspSurveyController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;

            public MspSurveyController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion
        
        [ApiDoc("Gets an IQueryable of msp surveys from the BMW.MSP_PATIENT table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        [PatientLogging]
        public IQueryable<MspSurvey> Get(string id)
        {
            // Sorting by survey date, newest first, before Take makes the three rows the latest
            // ones. A patient with fewer than three surveys gets all of them, and one with none
            // gets an empty sequence.
            return repository.Query<MspSurvey>().Where(p => p.Patient.ID == id)
                                                .OrderByDescending(p => p.DateSurveyGiven)
                                                .Take(3);
        }
    }
}
