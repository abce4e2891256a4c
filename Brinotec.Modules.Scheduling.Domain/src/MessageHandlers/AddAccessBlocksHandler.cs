/*
 * Applies an AddAccessBlocks request to one clinic's resource. Each incoming block is added with
 * its access type looked up by id. When the change is for this week only, the next week's blocks
 * that start before that week are also copied into it. The clinic loaded first is the one object
 * every step changes. A configuration-changed event is raised, the clinic is saved once, an
 * access-block signal follows, and a success reply with the clinic id goes back on the bus. An
 * exception from loading, adding or saving leaves Handle before any reply is sent.
 */
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Service;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    /// <summary>
    /// Handles AddAccessBlocks, optionally giving the following week the blocks it repeated before the change.
    /// </summary>
    public class AddAccessBlocksHandler : IMessageHandler<AddAccessBlocks>
    {
        readonly IDomainRepository repository;
        readonly IBus bus;
        readonly ISchedulingService service;
        public AddAccessBlocksHandler(IDomainRepository repository, IBus bus, ISchedulingService service)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service;
        }

        public void Handle(AddAccessBlocks message)
        {
            // Convert.ToInt64 turns a null ClinicId into 0 and throws FormatException on
            // non-numeric text.
            var clinic = repository.GetById<Domain.Clinic>(Convert.ToInt64(message.ClinicId));

            foreach (var accessBlock in message.AccessBlocks)
            {
                // There is one repository lookup per block, because AddAccessBlock takes the
                // AccessType entity, not its id.
                var abAccessType = repository.GetById<AccessType>(Convert.ToInt64(accessBlock.AccessTypeId));
                clinic.Resource.AddAccessBlock(accessBlock.StartDateTime, accessBlock.EndDateTime, accessBlock.Slots, abAccessType);
            }
           
            // When set, the blocks the week after this one repeats from an earlier week are fetched
            // and re-added in it with the same weekday and time of day; its own blocks stay as they are.
            if (message.WillChangeAffectThisWeekOnly)
            {
                // Both bounds move by exactly seven days, so the window is the week after the one
                // in the message; e.g. a Monday-to-Sunday week becomes the next Monday-to-Sunday.
                var weekStart = message.WeekStartDateTime.AddDays(7);
                var weekEnd = message.WeekEndDateTime.AddDays(7);
                // Only blocks starting before weekStart pass the filter; blocks the service
                // returns that already begin inside the next week are left untouched.
                var originalAccessBlocks = service.GetAccessBlocks(clinic.Resource.Id.ToString(), weekStart, weekEnd).Where(x => x.StartTime < weekStart);
                var absToAdd = new List<AccessBlock>();

                var dateRange = AccessBlockUtility.GetDateRange(weekStart, weekEnd);

                foreach (AccessBlock originalAccessBlock in originalAccessBlocks)
                {
                    var abStartTime = originalAccessBlock.StartTime;
                    var abEndtime = originalAccessBlock.EndTime;
                    // This picks the date in the next week with the same weekday as the original
                    // start. If GetDateRange yields no such weekday, FirstOrDefault gives
                    // DateTime.MinValue.
                    var dayOfTheWeek = dateRange.FirstOrDefault(x => x.DayOfWeek == abStartTime.DayOfWeek);
                    // The copy keeps type, resource and slot count, gets a null ID, and takes the
                    // chosen date with the original hour, minute and second. For example, a
                    // Tuesday 09:00:00–12:30:00 block becomes next week's Tuesday
                    // 09:00:00–12:30:00. Milliseconds are dropped, and the end is put on the
                    // start's date.
                    absToAdd.Add(new AccessBlock()
                    {
                        ID = null,
                        AccessType = originalAccessBlock.AccessType,
                        Resource = originalAccessBlock.Resource,
                        Slots = originalAccessBlock.Slots,
                        StartTime = new System.DateTime(dayOfTheWeek.Year, dayOfTheWeek.Month, dayOfTheWeek.Day, abStartTime.Hour, abStartTime.Minute, abStartTime.Second),
                        EndTime = new System.DateTime(dayOfTheWeek.Year, dayOfTheWeek.Month, dayOfTheWeek.Day, abEndtime.Hour, abEndtime.Minute, abEndtime.Second),

                    });
                }
                // All copies are built before any is added, and they go through the same
                // AddAccessBlock path as the requested blocks.
                foreach (AccessBlock abToAdd in absToAdd)
                {
                    clinic.Resource.AddAccessBlock(abToAdd.StartTime, abToAdd.EndTime, abToAdd.Slots, abToAdd.AccessType);
                }

            }
            // The event is raised before SaveChanges and carries both the clinic and the resource
            // id.
            DomainEvents.Raise<ClinicConfigurationChanged>(new ClinicConfigurationChanged
            {
                ClinicId = message.ClinicId,
                ResourceId = clinic.Resource.Id.ToString()
            });
            repository.SaveChanges(clinic);


            var signalBlockChange = new SignalAccessBlockChanged();
            signalBlockChange.ResourceId = clinic.Resource.Id.ToString();
            // The signal carries the week from the message, not the shifted next week, even when
            // the next week also got blocks.
            signalBlockChange.WeekStartDateTime = message.WeekStartDateTime;
            signalBlockChange.WeekEndDateTime = message.WeekEndDateTime;
            DomainEvents.Raise<SignalAccessBlockChanged>(signalBlockChange);

            // The reply is sent only after the save and both events.
            bus.Reply(new MessageResponse(message.MessageId, clinic.Id.ToString(), ResponseType.Success, null));
        }
    }
}
