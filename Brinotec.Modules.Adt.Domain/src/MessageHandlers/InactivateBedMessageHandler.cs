/*
 * Marks a room bed out of service. A blank RoomBedId throws ArgumentNullException. A bed that does
 * not load raises RoomBedNotFound and returns without a reply. The bed's MarkBedOutOfService
 * receives the ADT service, the date, an optional reason and the comments. A non-null result leads
 * to saving the bed and replying with the result's id; a null result gives a failure reply and
 * nothing is saved.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Domain.Domain;
using System;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.Services;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
   public class InactivateBedMessageHandler : IMessageHandler<Messages.InactivateBed>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IADTService service;

        public InactivateBedMessageHandler(IDomainRepository repository, IBus bus, IADTService service)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service; 
        }

        public void Handle(Messages.InactivateBed message)
        {
            if (string.IsNullOrWhiteSpace(message.RoomBedId))
                throw new ArgumentNullException();

            // RoomBedId is already known to be non-blank, so the id is always parsed as a long and
            // looked up. A non-numeric id throws FormatException.
            var bedId = (string.IsNullOrEmpty(message.RoomBedId)) ? null : this.repository.GetById<RoomBedEntity>(long.Parse(message.RoomBedId));
            // An empty OutOfServiceReasonId passes a null reason to MarkBedOutOfService.
            var reasonId = (string.IsNullOrEmpty(message.OutOfServiceReasonId)) ? null : this.repository.GetById<MasOutOfService>(message.OutOfServiceReasonId);

            if(bedId == null)
            {
                DomainEvents.Raise<RoomBedNotFound>(new RoomBedNotFound());
                return;            
            }

            var result = bedId.MarkBedOutOfService(service, message.OutOfServiceDate, reasonId, message.Comments);

            if(result != null)
            {
                this.repository.SaveChanges(bedId);
                bus.Reply(new MessageResponse(message.MessageId, result.Id, ResponseType.Success, null));
            }
            else
            {
                // The failure reply carries neither a result nor an error code.
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Failure, null));
            }
            }
        }
    }
