/*
 * Creates a patient application type from the message's ApplicationType value, saves it and
 * replies with the new entity's ID.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddPatientApplicationTypeHandler : IMessageHandler<AddPatientApplicationType>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddPatientApplicationTypeHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }
        public void Handle(AddPatientApplicationType message)
        {
            var entity = new PatientApplicationTypeEntity();
            // The value is set through ChangeApplicationType on a fresh entity, and the entity is
            // saved before the reply reads its ID.
            entity.ChangeApplicationType(message.ApplicationType);

            repository.SaveChanges(entity);
            var response = new MessageResponse(message.MessageId, entity.Id.ToString(), ResponseType.Success, null);
            bus.Reply(response);
        }
    }
}
