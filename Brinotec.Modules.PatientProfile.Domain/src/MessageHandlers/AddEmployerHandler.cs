/*
 * Handles AddEmployer by building a new employer entity from the message's name, phone,
 * abbreviation and address, saving it and replying with its Id. Unlike the patient handlers, it
 * raises no domain event.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class AddEmployerHandler : IMessageHandler<AddEmployer>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IPatientProfileService profileService;

        public AddEmployerHandler(IDomainRepository repository, IBus bus, IPatientProfileService profileService)
        {
            this.repository = repository;
            this.bus = bus;
            this.profileService = profileService;
        }

        public void Handle(AddEmployer message)
        {
                var employerEntity = new EmployerEntity();
            // A null or empty StateId leaves the address without a state instead of looking one
            // up.
            State state = !string.IsNullOrEmpty(message.StateId) ? repository.GetById<State>(message.StateId) : null;
            // The entity receives the profile service along with the employer details, and the
            // address is applied afterwards in a separate call.
            employerEntity.ChangeEmployerInformation( message.Name, message.Phone, message.Abbreviation,profileService);
            employerEntity.ChangeAddress(message.StreetAddress,message.StreetAddressLine2,message.City,state,message.Zip);
            repository.SaveChanges(employerEntity);
            var reply = new MessageResponse(message.MessageId, employerEntity.Id.ToString());
            bus.Reply(reply);
        }
    }
}
