/*
 * Records the overbook status of a newly scheduled appointment on its clinic. Only events with
 * Overbook set are acted on. The patient and clinic are loaded by parsed id, or left null when
 * their id is empty. The clinic entity makes the change through the appointment query service and
 * is then saved; without a clinic, nothing happens.
 */
using System;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Services;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class PatientOverbookCheckEventHandler : IEventHandler<PatientAppointmentScheduled>
    {
        private readonly IDomainRepository repository;
        private readonly IAppointmentQueryService appointmentQueryService;

        public PatientOverbookCheckEventHandler(IDomainRepository repository, AppointmentQueryService
                                                                                  appointmentQueryService)
        {
            this.repository = repository;
            this.appointmentQueryService = appointmentQueryService;
        }

        public void Handle(PatientAppointmentScheduled args)
        {
            if (args.Overbook)
            {
                PatientEntity patient = string.IsNullOrEmpty(args.PatientId)
                                            ? null
                                            : repository.GetById<PatientEntity>(long.Parse(args.PatientId));

                Clinic clinic = string.IsNullOrEmpty(args.ClinicId)
                                    ? null
                                    : repository.GetById<Clinic>(long.Parse(args.ClinicId));
                // DateTime.Today always has a zero time of day, so only appointments at exactly
                // midnight shift: 00:00:00 becomes 00:00:01, while 09:30:00 is kept as is.
                var overbookTime = args.AppointmentDateTime.TimeOfDay == DateTime.Today.TimeOfDay
                                ? args.AppointmentDateTime.AddSeconds(1)
                                : args.AppointmentDateTime;
                if (clinic != null)
                {
                    // The patient may be null here, and args.Overbook is always true inside this
                    // branch.
                    clinic.ChangeAppointmentOverbookStatus(appointmentQueryService, patient,
                                                           overbookTime, args.Overbook);
                    repository.SaveChanges(clinic);
                }
            }
        }
    }
}
