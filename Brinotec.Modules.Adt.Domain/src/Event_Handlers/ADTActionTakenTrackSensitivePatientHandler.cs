/*
 * Handles ADTActionTakenTrackSensitivePatient by passing four values to the sensitive-patient
 * tracking service: the event's patient id parsed to a long, the fixed code "BPRM", the request's
 * facility and the current user id. The user id is the text form of RequestContext.User, or null
 * when no user is set.
 */
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class ADTActionTakenTrackSensitivePatientHandler : IEventHandler<ADTActionTakenTrackSensitivePatient>
    {
        private readonly RequestContext requestContext;
        private readonly ISensitivePatientTrackingService trackingService;

        public ADTActionTakenTrackSensitivePatientHandler(RequestContext requestContext, ISensitivePatientTrackingService trackingService)
        {
            this.requestContext = requestContext;
            this.trackingService = trackingService;
        }

        public void Handle(ADTActionTakenTrackSensitivePatient args)
        {
            var userId = requestContext.User.HasValue ? requestContext.User.Value.ToString() : null;
            // long.Parse throws when PatientId is null or not a whole number, and that happens
            // before the service is called.
            trackingService.CheckAndSilentTrackPatientRecordAccess(long.Parse(args.PatientId), "BPRM", requestContext.Facility, userId);
        }
    }
}
