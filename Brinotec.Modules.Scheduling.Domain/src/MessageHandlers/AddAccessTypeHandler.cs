/*
 * Handles an AddAccessType message. It copies the message's Name, Inactive, R, G, B and
 * PreventAccess values into a new AccessType model, saves the model through the query repository,
 * and replies on the bus with the model's ID as text.
 */
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Core;
using Models = Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Common.Messages;



namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class AddAccessTypeHandler : IMessageHandler<Brinotec.Modules.Scheduling.Messages.AddAccessType>
    {
        private readonly IQueryRepository repository;
        private readonly IBus bus;

        public AddAccessTypeHandler(IQueryRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(Brinotec.Modules.Scheduling.Messages.AddAccessType message)
        {
            var accessType = new Models.AccessType
            {
                Name = message.Name,
                Inactive = message.Inactive,
                R = message.R,
                G = message.G,
                B = message.B,
                PreventAccess = message.PreventAccess
            };

            this.repository.SaveChanges(accessType);
            // ID is read only after SaveChanges, so the reply carries whatever ID the save left on
            // the model, tied to the request by its MessageId.
            this.bus.Reply(new MessageResponse(message.MessageId, accessType.ID.ToString()));
        }
    }
}
