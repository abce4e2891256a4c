/*
 * Turns a patient check-in event into a new visit. Both timestamps are converted to strings with
 * ConvertToInternalDateTimeString, then IVisitService.CreateVisit receives them along with the
 * event's patient, clinic, provider, visit purpose and clinic stop code.
 */
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class PatientCheckedInEventHandler : IEventHandler<PatientCheckedIn>
    {
        private readonly IVisitService visitService;

        public PatientCheckedInEventHandler(IVisitService visitService)
        {
            this.visitService = visitService;
        }

        public void Handle(PatientCheckedIn args)
        {
            var checkInTime = args.CheckInTime.ConvertToInternalDateTimeString();
            var appointmentDateTime = args.AppointmentDateTime.ConvertToInternalDateTimeString();
            // CreateVisit's signature has an out parameter for the encounter id, so a local must
            // be declared to receive it.
            string encounterId;
            visitService.CreateVisit(args.PatientId, checkInTime, args.ClinicId,
                                     args.ProviderId, appointmentDateTime, args.PurposeOfVisit,
                                     args.ClinicStopCode, out encounterId);
        }
    }
}
