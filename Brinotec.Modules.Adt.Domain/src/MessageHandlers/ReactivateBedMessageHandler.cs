/*
 * Returns an out-of-service room bed to service. Both RoomBedId and OutOfServiceDateId must be
 * non-blank, or ArgumentNullException is thrown. A bed that does not load raises RoomBedNotFound
 * and returns without a reply. ReturnBedToService takes the OutOfServiceDateId string unchanged,
 * plus the return date and the comments.
 */
using System;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Domain.Domain;


namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
   public class ReactivateBedMessageHandler : IMessageHandler<Messages.ReactivateBed>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        public ReactivateBedMessageHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(Messages.ReactivateBed message)
        {
            if (string.IsNullOrWhiteSpace(message.RoomBedId))
                throw new ArgumentNullException();
            if (string.IsNullOrWhiteSpace(message.OutOfServiceDateId))
                throw new ArgumentNullException();

            var bedId = (string.IsNullOrEmpty(message.RoomBedId)) ? null : this.repository.GetById<RoomBedEntity>(long.Parse(message.RoomBedId));
            
            if(bedId == null)
            {
                DomainEvents.Raise<RoomBedNotFound>(new RoomBedNotFound());
                return;            
            }

            // A non-null result means the change is saved and its id is replied. A null result
            // sends a failure reply with no error code and saves nothing.
            var result = bedId.ReturnBedToService(message.OutOfServiceDateId, message.ReturnToServiceDate, message.Comments);

            if (result != null)
            {
                this.repository.SaveChanges(bedId);
                bus.Reply(new MessageResponse(message.MessageId, result.Id, ResponseType.Success, null));
            }
            else
            {
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Failure, null));
            }
        }
    }
}
