/*
 * Creates a room bed from a CreateRoomBed message. If IsRoomBedCreated reports the name as already
 * used, it raises RoomBedAlreadyCreated and returns without saving or replying. Otherwise it saves
 * the new bed, links it to each listed ward through a WardsWhichCanAssignEntity, saves again, and
 * replies with the bed id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.Services;
using Brinotec.Common.Constants;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class CreateRoomBedHandler : IMessageHandler<Messages.CreateRoomBed>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IADTService adtService;

        public CreateRoomBedHandler(IDomainRepository repository, IBus bus, IADTService adtService)
        {
            this.bus = bus;
            this.adtService = adtService;
            this.repository = repository;
        }

        public void Handle(Messages.CreateRoomBed message)
        {            
            if (adtService.IsRoomBedCreated(message.Name))
            {
                DomainEvents.Raise<RoomBedAlreadyCreated>(new RoomBedAlreadyCreated());
                return;
            }

            var room = new RoomBedEntity();
            // A blank DescriptionId gives a null description, and no lookup is made.
            var description = (string.IsNullOrWhiteSpace(message.DescriptionId)) ? null : this.repository.GetById<RoomBedDescription>(message.DescriptionId);

            room.ChangeRoomBed(message.Name, description, message.BedPhone);
            this.repository.SaveChanges(room);

            foreach (var wardId in message.WardsWhichCanAssign)
            {
                var wardMapping = new WardsWhichCanAssignEntity();
                // Ward ids are parsed as longs. Each mapping points both ways, to the new room and
                // to the loaded ward, and is added to room.Wards so the second save carries it.
                var ward = this.repository.GetById<WardLocationEntity>(long.Parse(wardId));
                wardMapping.RoomBed = room;
                wardMapping.WardWhichCanAssign = ward;

                room.Wards.Add(wardMapping);
             
            }
       
            this.repository.SaveChanges(room);
            
            bus.Reply(new MessageResponse(message.MessageId, room.Id.ToString(), ResponseType.Success, null));
        }
    }
}
