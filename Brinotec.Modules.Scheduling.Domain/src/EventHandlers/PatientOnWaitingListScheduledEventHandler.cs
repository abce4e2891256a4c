/*
 * Takes a patient off a clinic's waiting list after an appointment is scheduled, but only when the
 * event's RemovePatientFromWaitingList flag is set. The waiting list id comes from
 * IAppointmentAvailability; the list, removal reason "5" and the acting user's Person come from
 * the repository. The list entity performs the removal and is then saved.
 * PatientOverbookCheckEventHandler and SignalAppointmentChangedPatientScheduledEventHandler handle
 * the same event type.
 */
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class PatientOnWaitingListScheduledEventHandler : IEventHandler<PatientAppointmentScheduled>
    {
        private readonly IDomainRepository repository;
        private readonly IAppointmentAvailability appointmentService;
        private readonly RequestContext context;

        public PatientOnWaitingListScheduledEventHandler(IDomainRepository repository, IAppointmentAvailability appointmentService, RequestContext context)
        {
            this.repository = repository;
            this.appointmentService = appointmentService;
            this.context = context;
        }

        public void Handle(PatientAppointmentScheduled args)
        {
            if (!args.RemovePatientFromWaitingList)
                return;

            // GetWaitingListId runs before ClinicId is tested, so it is also called with an empty
            // or null clinic id.
            var waitingListId = appointmentService.GetWaitingListId(args.ClinicId);

            var resourceWaitingList = !string.IsNullOrEmpty(args.ClinicId)
                                          ? repository.GetById<ResourceWaitingList>(waitingListId)
                                          : null;

            var reason = repository.GetById<Brinotec.Modules.Scheduling.Models.WaitingListReason>("5");

            Person person = context.User.HasValue
                                ? repository.GetById<Person>(context.User.Value.ToString())
                                : null;

            if (resourceWaitingList != null)
            {
                // PatientId must be numeric text here; long.Parse throws on null, empty or
                // non-numeric input.
                var patientId = long.Parse(args.PatientId);
                resourceWaitingList.RemovePatientFromWaitingListAfterSuccessfulSchedule(patientId, reason, person);
                repository.SaveChanges(resourceWaitingList);
            }
        }
    }
}
