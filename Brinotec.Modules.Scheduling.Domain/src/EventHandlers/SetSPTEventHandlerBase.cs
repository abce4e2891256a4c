/*
 * Base class for handlers that report access to a patient record through
 * ISensitivePatientTrackingService.CheckAndSilentTrackPatientRecordAccess, passing the request's
 * facility and user along with a fixed code string.
 */
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Core;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class SetSPTEventHandlerBase
    {
        private readonly ISensitivePatientTrackingService trackingService;
        private readonly RequestContext requestContext;

        public SetSPTEventHandlerBase(RequestContext requestContext, ISensitivePatientTrackingService trackingService)
        {
            this.requestContext = requestContext;
            this.trackingService = trackingService;
        }

        protected void CallSensitivePatientTrackingService(string patientId)
        {
            // The user id is sent as null when the request has no user.
            string userId = requestContext.User.HasValue ? requestContext.User.Value.ToString() : null;
            // patientId must be numeric text; long.Parse throws on null, empty or non-numeric
            // input.
            trackingService.CheckAndSilentTrackPatientRecordAccess(long.Parse(patientId),
                                                                   "BPRM",
                                                                   requestContext.Facility,
                                                                   userId);
        }
    }
}
