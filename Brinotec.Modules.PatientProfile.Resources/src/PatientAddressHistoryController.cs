/*
 * Web API endpoint that returns a patient's address history, filtered by patient ID through the
 * injected query repository and ordered newest first by change date. The result stays an
 * IQueryable so the Queryable attribute can still apply query options from the request.
 */
namespace Brinotec.Modules.PatientProfile.Resources
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Http;

    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Modules.PatientProfile.Models;

    public class PatientAddressHistoryController : ApiController
    {
        private readonly IQueryRepository patientRepository;

        public PatientAddressHistoryController(IQueryRepository patientRepository)
        {
            this.patientRepository = patientRepository;
        }

        [Brinotec.Infrastructure.Channels.PatientLogging]
        [Queryable]
        [ApiDoc("Gets an IQueryable of a patients address history by id from the BMW.PREVIOUS_MAIL_ADDRESSES_9000001C9000001_83 table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        public IQueryable<PatientAddressHistory> Get(string id)
        {
            var queryable = this.patientRepository.Query<PatientAddressHistory>().Where(p => p.Patient.ID == id);

            // Count() runs the filtered query once. When no rows match, an empty in-memory
            // queryable is returned instead of the ordered repository query.
            if (queryable.Count() <= 0)
            {
                return new List<PatientAddressHistory>().AsQueryable();
            }

            return queryable.OrderByDescending(x => x.DateChanged);
        }
    }
}
