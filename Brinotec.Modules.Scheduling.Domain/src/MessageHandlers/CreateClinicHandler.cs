/*
 * Handles a CreateClinic message by building a new clinic with the service's default clinic type,
 * filling its required configuration from optional looked-up references, and saving it. Empty
 * stop, division and institution ids become null references instead of lookups, while the display
 * increment is always looked up. If the requesting user is known, they are added as a clinic user
 * with all four flags set to true. If the increment is found, it also sets the resource time
 * scale. The reply carries the new clinic's id and is sent only after SaveChanges.
 */
using System;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Infrastructure.Domain;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class CreateClinicHandler : IMessageHandler<CreateClinic>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly ISchedulingService service;

        private readonly RequestContext context;

        public CreateClinicHandler(IDomainRepository repository, IBus bus, ISchedulingService service, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service;
            this.context = context;
        }
 
        public void Handle(CreateClinic message)
        {
            LocationType type = service.DefaultClinicType();
            ClinicStop stop = string.IsNullOrEmpty(message.StopCodeId) ? null : repository.GetById<ClinicStop>(message.StopCodeId);
            MedicalCenterDivision div = string.IsNullOrEmpty(message.DivisionId) ? null : repository.GetById<MedicalCenterDivision>(message.DivisionId);
            // Unlike the stop and division ids, the institution id is converted to a 64-bit key,
            // so a non-numeric value throws here before anything is created.
            Institution inst = string.IsNullOrEmpty(message.InstitutionId) ? null : repository.GetById<Institution>(Convert.ToInt64(message.InstitutionId));
            Models.DisplayIncrementsPerHour inc = repository.GetById<Models.DisplayIncrementsPerHour>(message.DisplayIncrementsPerHourId);

            Person person = context.User != null ? repository.GetById<Common.Models.Person>(context.User.Value.ToString()) : null;

            var clinic = Domain.Clinic.CreateClinic(message.Name, message.Abbreviation, type,service);

            clinic.ClinicConfiguration.SetRequiredFields(div, inst, stop, message.ClinicMeetsAtThisFacility, message.NonCountClinic, message.LengthOfAppointment, inc, message.MaxOverbooksPerDay, message.MaxDaysForFutureBooking, message.AllowableConsecutiveNoShows);

            if(person != null)
                clinic.AddEditClinicUser(person, true, true, true, true);

            // The time scale is derived only when the increment lookup returned an entity;
            // otherwise TimeScale is left untouched.
            if(inc != null)
                clinic.Resource.TimeScale = service.GetTimeScaleFromDisplayIncrements(inc);

            repository.SaveChanges(clinic);

            bus.Reply(new MessageResponse(message.MessageId, clinic.Id.ToString()));
        }

        
    }
}
