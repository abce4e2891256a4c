/*
 * Creates an employer group insurance record from a group name and number, saves it and replies
 * with the new record's ID.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddEmployerGroupInsuranceHandler : IMessageHandler<AddEmployerGroupInsurance>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddEmployerGroupInsuranceHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddEmployerGroupInsurance message)
        {
            var groupInsurance = new EmployerGroupInsuranceEntity();
            groupInsurance.ChangeEmployerGroupInsurance(message.GroupName, message.GroupNumber);

            // The save runs before the reply is built, so the reply reads the record's ID only
            // after saving.
            repository.SaveChanges(groupInsurance);

            bus.Reply(new MessageResponse(message.MessageId, groupInsurance.Id.ToString(), ResponseType.Success, null));
        }
    }
}
