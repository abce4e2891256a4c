/*
 * Adds or updates a clinic's users from an AddClinicUsers request. Each entry's person is loaded
 * and passed with its four permission flags to the clinic. A configuration-changed event is then
 * raised, the clinic is saved, and a success reply with the clinic id is sent.
 */
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using System;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class AddClinicUsersHandler : IMessageHandler<AddClinicUsers>
    {
        readonly IDomainRepository _repository;
        readonly IBus _bus;

        public AddClinicUsersHandler(IDomainRepository repository, IBus bus)
        {
            _repository = repository;
            _bus = bus;
        }

        public void Handle(AddClinicUsers message)
        {
            var clinic = _repository.GetById<Domain.Clinic>(Convert.ToInt64(message.ClinicId));

            foreach (var clinicUser in message.ClinicUsers)
            {
                // A null or empty UserId skips the lookup and passes a null person to
                // AddEditClinicUser.
                var person = string.IsNullOrEmpty(clinicUser.UserId) ? null : _repository.GetById<Brinotec.Common.Models.Person>(clinicUser.UserId);
                clinic.AddEditClinicUser(person, clinicUser.CanModifyAppointments, clinicUser.CanModifySchedule, clinicUser.CanOverbook, clinicUser.MasterOverbook);
            }
            // The event is raised before the save, so it has already been raised if SaveChanges
            // then throws.
            DomainEvents.Raise<ClinicConfigurationChanged>(new ClinicConfigurationChanged
            {
                ClinicId = message.ClinicId,
                ResourceId = clinic.Resource.Id.ToString()
            });
            _repository.SaveChanges(clinic);
            _bus.Reply(new MessageResponse(message.MessageId, clinic.Id.ToString(), ResponseType.Success, null));
        }
    }
}
