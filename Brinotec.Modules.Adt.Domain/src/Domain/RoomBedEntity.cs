/*
 * Represents one room-bed with its out-of-service history and the wards that can assign it.
 * MarkBedOutOfService adds an out-of-service record unless IADTService reports the bed occupied,
 * and ReturnBedToService closes an existing record found by Id. An occupied bed or a missing
 * record is reported through DomainEvents and a null return; neither method changes
 * CurrentlyOutOfService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Domain.Domain
{
    public class RoomBedEntity : AggregateRoot<long>
    {
        /// <summary>
        /// Both lists start empty so Add and FirstOrDefault work on a new bed.
        /// </summary>
        public RoomBedEntity()
        {
            OutOfServiceDates = new List<OutOfServiceDateEntity>();
            Wards = new List<WardsWhichCanAssignEntity>();
        }

        public virtual string Name { get; set; }
        public virtual RoomBedDescription Description { get; set; }
        public virtual bool CurrentlyOutOfService { get; set; }
        public virtual string BedPhone { get; set; }
        public virtual IList<OutOfServiceDateEntity> OutOfServiceDates { get; set; }
        public virtual IList<WardsWhichCanAssignEntity> Wards { get; set; }

        public virtual OutOfServiceDateEntity MarkBedOutOfService(IADTService service, DateTime outofServiceDate,
                                                                  MasOutOfService reason, string comments)
        {
            // Checks this bed's own Id with null as the second argument; an occupied bed raises
            // RoomBedIsOccupied and adds nothing, so a bed can be taken out of service only while
            // unoccupied.
            if (service.IsRoomBedOccupied(Id, null))
            {
                DomainEvents.Raise(new RoomBedIsOccupied());

                return null;
            }

            var outOfServiceDateEntity = new OutOfServiceDateEntity
                                             {
                                                 RoomBed = this,
                                                 OutOfServiceDate = outofServiceDate,
                                                 Reason = reason,
                                                 Comment = comments
                                             };

            OutOfServiceDates.Add(outOfServiceDateEntity);

            return outOfServiceDateEntity;
        }

        public virtual OutOfServiceDateEntity ReturnBedToService(string id, DateTime returnToServiceDate, string comments)
        {
            // Records are matched by string Id with ==; no match raises RoomBedNotFound and
            // returns null.
            var outofservice = OutOfServiceDates.FirstOrDefault(x => x.Id == id);

            if (outofservice != null)
            {
                // The date check runs only after a record is found; a date earlier than the fixed
                // cutoff throws ArgumentException before anything changes. The new comment
                // replaces the one stored when the bed was marked.
                if (returnToServiceDate < new DateTime(1870, 12, 31))
                {
                    throw new ArgumentException();
                }

                outofservice.ReturnToServiceDate = returnToServiceDate;
                outofservice.Comment = comments;

                return outofservice;
            }

            DomainEvents.Raise(new RoomBedNotFound());

            return null;
        }

        /// <summary>
        /// Overwrites all three fields as given, so a null argument clears the stored value.
        /// </summary>
        public virtual void ChangeRoomBed(string name, RoomBedDescription description, string bedPhone)
        {
            Name = name;
            Description = description;
            BedPhone = bedPhone;
        }
    }
}
