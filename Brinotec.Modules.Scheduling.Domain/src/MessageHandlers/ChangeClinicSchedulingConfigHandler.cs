/*
 * Applies a ChangeClinicSchedulingConfig message to a clinic in three parts. The scheduling
 * configuration receives the numeric and flag settings plus the display increments per hour. The
 * resource's TimeScale is derived from those increments through the scheduling service. The clinic
 * parameters receive the check-in, provider, no-show waiting and service category values.
 * ClinicConfigurationChanged is then raised before the clinic is saved and a reply with only the
 * message id is sent.
 */
namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    using System;

    using Brinotec.Modules.Scheduling.Services;
    using Brinotec.Modules.Scheduling.Domain.Domain;
    using Brinotec.Modules.Scheduling.Domain.Events;
    using Brinotec.Modules.Scheduling.Messages;
    using Brinotec.Modules.Scheduling.Models;

    using Infrastructure.Core;
    using Infrastructure.Events;
    using Infrastructure.Repository;

    public class ChangeClinicSchedulingConfigHandler : IMessageHandler<ChangeClinicSchedulingConfig>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;
        private readonly ISchedulingService _service;

        public ChangeClinicSchedulingConfigHandler(IDomainRepository repository, IBus bus, ISchedulingService service)
        {
            this._repository = repository;
            this._bus = bus;
            this._service = service;
        }

        public void Handle(ChangeClinicSchedulingConfig message)
        {
            var clinic = _repository.GetById<Clinic>(Convert.ToInt64(message.ClinicId));

            // This lookup runs with whatever id arrives; only a null result skips the TimeScale
            // change below.
            var dispIncrementPerHour = _repository.GetById<DisplayIncrementsPerHour>(message.DisplayIncrementsPerHourId);

            var clinicServiceCategory = string.IsNullOrEmpty(message.ClinicServiceCategoryId) ? null : _repository.GetById<ClinicServiceCategory>(message.ClinicServiceCategoryId);

            clinic.ClinicConfiguration.ChangeSchdulingConfiguration(message.LengthOfAppointment,
                message.HourClinicDisplayBegins, message.MaxOverbooksPerDay, message.AllowableConsecutiveNoShows,
                message.MaxDaysForFutureBooking, message.VariableAppointmentLength, message.AskForCheckInCheckOutTime, message.ScheduleOnHolidays,
                message.RequiredXrayFilms, message.CollateralVisits, dispIncrementPerHour);

            // Conditionally update Time scale
            if (dispIncrementPerHour != null)
            {
                // With a null increment the resource keeps its current TimeScale.
                clinic.Resource.TimeScale = this._service.GetTimeScaleFromDisplayIncrements(dispIncrementPerHour);
            }

            clinic.ClinicParameter.CreateVisitAtCheckin = message.CreateVisitAtCheckin;
            clinic.ClinicParameter.VisitProviderRequired = message.VisitProviderRequired;
            clinic.ClinicParameter.WaitingPeriodForNoShows = message.WaitingPeriodForNoShows;
            // An empty service category id assigns null, clearing any category the clinic had.
            clinic.ClinicParameter.ClinicServiceCategory = clinicServiceCategory;

            DomainEvents.Raise(new ClinicConfigurationChanged { ClinicId = message.ClinicId, ResourceId = clinic.Resource.Id.ToString() });

            _repository.SaveChanges(clinic);
            _bus.Reply(new Common.Messages.MessageResponse(message.MessageId));
        }
    }
}
