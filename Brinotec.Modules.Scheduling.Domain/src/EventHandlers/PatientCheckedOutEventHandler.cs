/*
 * Updates the patient's outpatient encounter when a check-out event arrives, then saves the
 * patient. The patient, the acting user's Person and the appointment status with id "2" are all
 * fetched through the repository before the null check, so the person and status lookups run even
 * when no patient is found. The patient entity does the update itself, using the appointment query
 * service passed to it.
 */
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class PatientCheckedOutEventHandler : IEventHandler<PatientCheckedOut>
    {
        private readonly IDomainRepository repository;
        private readonly RequestContext context;
        private readonly AppointmentQueryService appointmentQueryService;

        public PatientCheckedOutEventHandler(IDomainRepository repository, RequestContext context, AppointmentQueryService appointmentQueryService)
        {
            this.repository = repository;
            this.context = context;
            this.appointmentQueryService = appointmentQueryService;
        }

        public void Handle(PatientCheckedOut args)
        {
            // An empty or null PatientId gives null, which ends the handler at the check below;
            // non-numeric text makes long.Parse throw a FormatException.
            PatientEntity patient = string.IsNullOrEmpty(args.PatientId)
                                        ? null
                                        : repository.GetById<PatientEntity>(long.Parse(args.PatientId));

            // Person stays null when the request has no user, and is passed on to the update as
            // null.
            Person person = context.User.HasValue
                                ? repository.LoadById<Person>(context.User.Value.ToString())
                                : null;

            Brinotec.Modules.Scheduling.Models.AppointmentStatus appointmentStatusScheduled = repository.LoadById<Brinotec.Modules.Scheduling.Models.AppointmentStatus>("2");

            if (patient == null) return;
            patient.UpdateOutpatientEncounter(appointmentQueryService, args.AppointmentDateTime, appointmentStatusScheduled, person);
            repository.SaveChanges(patient);
        }
    }
}
