/*
 * Handles a GET by passing the patient record id, a fixed "BPRM" code, the request's facility and
 * the user's string form to the tracking service's TrackSensitivePatientRecordAccess. It returns
 * the string the service produces.
 */
using System.Web.Http;
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Resources
{
	public class TrackSensitivePatientController : ApiController
	{
		private readonly IQueryRepository repository;
		private readonly ISensitivePatientTrackingService trackingService;
		private readonly RequestContext context;

		public TrackSensitivePatientController(IQueryRepository repository, ISensitivePatientTrackingService trackingService, RequestContext context)
		{
			this.repository = repository;
			this.trackingService = trackingService;
			this.context = context;
		}

		public string Get(long id)
		{
			// Matches the arguments the check controller sends to
			// CheckSensitivePatientRecordAccess, so both calls name the same record, facility and
			// user.
			return trackingService.TrackSensitivePatientRecordAccess(id, "BPRM", context.Facility, context.User.ToString());
		}
	}
}
