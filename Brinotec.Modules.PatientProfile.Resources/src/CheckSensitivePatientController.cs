/*
 * Handles a GET by asking the sensitive-patient tracking service to check access to the patient
 * record with the given numeric id. It returns the SensitivePatientRecord the service produces.
 * The facility and user come from the per-request context injected alongside the repository.
 */
using System.Web.Http;
using Brinotec.Common.Models;
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class CheckSensitivePatientController : ApiController
    {
        private readonly IQueryRepository repository;
        private readonly ISensitivePatientTrackingService trackingService;
        private readonly RequestContext context;

        public CheckSensitivePatientController(IQueryRepository repository, ISensitivePatientTrackingService trackingService, RequestContext context)
        {
            this.repository = repository;
            this.trackingService = trackingService;
            this.context = context;
        }

        public SensitivePatientRecord Get(long id)
        {
			// Facility and the user's string form are read from the request context at call time.
			// The "BPRM" literal is passed unchanged on every call.
			return trackingService.CheckSensitivePatientRecordAccess(id, "BPRM", context.Facility, context.User.ToString());
        }
    }
}
