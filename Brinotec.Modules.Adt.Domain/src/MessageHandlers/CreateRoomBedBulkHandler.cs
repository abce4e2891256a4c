/*
 * Creates room-beds for an inclusive range of room numbers. Each code is built from an optional
 * prefix, the number and optional comma-separated suffixes. Codes that IADTService reports as
 * already created are skipped. Each new room-bed is saved on its own and, when a ward location is
 * given, linked to it through a WardsWhichCanAssignEntity. One reply with no payload is sent after
 * the whole range is done.
 */
namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    using System;
    using Shared.Models;
    using Common.Messages;
    using Brinotec.Modules.Adt.Domain.Domain;
    using Infrastructure.Core;
    using Infrastructure.Repository;
    using Messages;
    using Services;

    /// <summary>
    ///     Handles messages that create room-beds in bulk.
    /// </summary>
    public class CreateRoomBedBulkHandler : IMessageHandler<CreateRoomBedBulk>
    {
        /// <summary>
        ///     The repository for the domain.
        /// </summary>
        private readonly IDomainRepository repository;

        /// <summary>
        ///     The message bus.
        /// </summary>
        private readonly IBus bus;

        /// <summary>
        ///     The ADT service
        /// </summary>
        private readonly IADTService adtService;

        public CreateRoomBedBulkHandler(IDomainRepository repository, IBus bus,IADTService adtService)
        {
            this.bus = bus;
            this.repository = repository;
            this.adtService = adtService;
        }

        /// <summary>
        ///     Creates the room-beds for a range of room numbers.
        /// </summary>
        /// <param name="message"> Message content </param>
        public void Handle(CreateRoomBedBulk message)
        {
            // Despite its name, this holds the RoomBedDescription entity or null, not an id.
            var roomBedDescriptionId = string.IsNullOrWhiteSpace(message.DescriptionId) ? null : this.repository.GetById<RoomBedDescription>(message.DescriptionId); 
            // The ward location id arrives as text and is parsed to long, so a non-numeric value
            // throws before any bed is created.
            var wardLocationEntities = string.IsNullOrWhiteSpace(message.WardLocationId) ? null : this.repository.GetById<WardLocationEntity>(long.Parse(message.WardLocationId)); 
            // Both ends are inclusive. For example, start 101 and end 103 with prefix "A" give
            // A101, A102 and A103; if start is greater than end, no beds are made but the reply is
            // still sent.
            for (int roomNumber = message.RoomNumberStart; roomNumber <= message.RoomNumberEnd; roomNumber++)
            {
                WardsWhichCanAssignEntity wardsWhichCanAssignMd = null;

                // A blank prefix is replaced with empty text, so codes do not contain whitespace
                // prefixes; this changes the message object itself.
                if (string.IsNullOrWhiteSpace(message.Prefix))
                {
                    message.Prefix = string.Empty;
                }

                // Without suffixes, one bed is created per room number.
                if (string.IsNullOrWhiteSpace(message.SuffixString))
                {                    
                    RoomBedEntity roomBedMd = new RoomBedEntity();
                    string roomCode = message.Prefix + roomNumber;

                    // The existence check is by code, so rerunning the same range creates only the
                    // missing beds.
                    if (!this.adtService.IsRoomBedCreated(roomCode))
                    {
                        roomBedMd.ChangeRoomBed(roomCode, roomBedDescriptionId, string.Empty);
                        if (wardLocationEntities != null)
                        {
                            wardsWhichCanAssignMd = new WardsWhichCanAssignEntity
                        {
                            WardWhichCanAssign = wardLocationEntities,
                            RoomBed = roomBedMd
                        };

                    roomBedMd.Wards.Add(wardsWhichCanAssignMd);
                }
                
                        this.repository.SaveChanges(roomBedMd);
                    }
                }
                else
                {
                    // Suffixes are split on commas with empty entries dropped; spaces are kept.
                    // For example, prefix "W", room 5 and "A,B" give W5-A and W5-B, while ",,"
                    // gives no beds for that room.
                    string[] suffixesList = message.SuffixString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string suffix in suffixesList)
                    {
                        RoomBedEntity roomBedMd = new RoomBedEntity();
                        string roomCode = message.Prefix + roomNumber + "-" + suffix;

                        if (!this.adtService.IsRoomBedCreated(roomCode))
                        {
                            roomBedMd.ChangeRoomBed(roomCode, roomBedDescriptionId, string.Empty);
                            if (wardLocationEntities != null)
                            {

                                wardsWhichCanAssignMd = new WardsWhichCanAssignEntity
                                {
                                    WardWhichCanAssign = wardLocationEntities,
                                    RoomBed = roomBedMd
                                };

                                roomBedMd.Wards.Add(wardsWhichCanAssignMd);
                            }

                            // Each bed is saved separately, so a failure part way through leaves
                            // the earlier beds saved and sends no reply.
                            this.repository.SaveChanges(roomBedMd);
                        }
                    }

                }

            }
            // A single reply for the whole batch, with no id payload.
            this.bus.Reply(new MessageResponse(message.MessageId, null));
        }
    }
}
