/*
 * Handles a cancelled appointment by loading the clinic and, if an id is given, the patient, then
 * asking the clinic aggregate to cancel the appointment at the event's date and time. The clinic
 * is saved only when the cancellation returns an appointment.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Services;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class AppointmentCancelledEventHandler : IEventHandler<AppointmentCancelled>
    {
        private readonly IDomainRepository repository;
        private readonly RequestContext context;
        private readonly AppointmentQueryService appointmentQueryService;

        public AppointmentCancelledEventHandler(IDomainRepository repository, RequestContext context, AppointmentQueryService appointmentQueryService)
        {
            this.repository = repository;
            this.context = context;
            this.appointmentQueryService = appointmentQueryService;
        }

        public void Handle(AppointmentCancelled args)
        {
            // An empty id yields null without a lookup; non-numeric text makes long.Parse throw.
            var clinic = string.IsNullOrEmpty(args.ClinicId) ? null : repository.GetById<Clinic>(long.Parse(args.ClinicId));
            var patient = string.IsNullOrEmpty(args.PatientId) ? null : repository.GetById<PatientEntity>(long.Parse(args.PatientId));

            if (clinic != null)
            {
                var cancelledAppointment = clinic.CancellAppointment(appointmentQueryService, patient, args.AppointmentDateTime);
                // A null result means nothing was cancelled, so no save is issued.
                if (cancelledAppointment != null)
                    repository.SaveChanges(clinic);
            }
        }
    }
}
