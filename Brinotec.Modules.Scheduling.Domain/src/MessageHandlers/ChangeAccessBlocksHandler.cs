/*
 * Applies a ChangeAccessBlocks request to a clinic's resource: each listed block, found by its
 * AccessBlockId, gets a new start, end, slot count and access type. When the change is for this
 * week only, the next week's blocks that the service reports as starting before that week are
 * copied into it at the same weekday and time. The loaded clinic is the one object changed
 * throughout. A configuration-changed event comes before the single save, an access-block signal
 * for the message's week comes after it, and the success reply with the clinic id is last.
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
    public class ChangeAccessBlocksHandler : IMessageHandler<ChangeAccessBlocks>
    {
        readonly IDomainRepository repository;
        readonly IBus bus;
        readonly ISchedulingService service;

        public ChangeAccessBlocksHandler(IDomainRepository repository, IBus bus, ISchedulingService service)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service;
        }

        public void Handle(ChangeAccessBlocks message)
        {
            var clinic = repository.GetById<Domain.Clinic>(Convert.ToInt64(message.ClinicId));

            foreach (var accessBlock in message.AccessBlocks)
            {
                // The access type is looked up by id for each block; a null AccessTypeId converts
                // to 0.
                var abAccessType = repository.GetById<AccessType>(Convert.ToInt64(accessBlock.AccessTypeId));
                // Requested edits go by AccessBlockId, while the next-week copies below are added
                // as new blocks.
                clinic.Resource.ChangeAccessBlock(accessBlock.AccessBlockId, accessBlock.StartDateTime, accessBlock.EndDateTime, accessBlock.Slots, abAccessType);
            }

            // When set, the week after this one is read back and each block it repeats from an
            // earlier week is re-added as a new block with a null ID; its own blocks stay as they are.
            if (message.WillChangeAffectThisWeekOnly)
            {
                // Seven days are added to both ends; e.g. a week ending Sunday 23:59 becomes one
                // ending the following Sunday 23:59.
                var weekStart = message.WeekStartDateTime.AddDays(7);
                var weekEnd = message.WeekEndDateTime.AddDays(7);
                // The StartTime filter keeps only blocks that begin before the shifted week; those
                // starting inside it are skipped.
                var originalAccessBlocks = service.GetAccessBlocks(clinic.Resource.Id.ToString(), weekStart, weekEnd).Where(x => x.StartTime < weekStart);
                var absToAdd = new List<AccessBlock>();

                var dateRange = AccessBlockUtility.GetDateRange(weekStart, weekEnd);

                foreach (AccessBlock originalAccessBlock in originalAccessBlocks)
                {
                    var abStartTime = originalAccessBlock.StartTime;
                    var abEndtime = originalAccessBlock.EndTime;
                    // This finds the date in the next week whose weekday matches the original
                    // start, or DateTime.MinValue if none matches.
                    var dayOfTheWeek = dateRange.FirstOrDefault(x => x.DayOfWeek == abStartTime.DayOfWeek);
                    // The date comes from that weekday and the time of day from the original
                    // block, to the second. For example, a Thursday 14:15:00–16:00:00 block lands
                    // on next Thursday 14:15:00–16:00:00.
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
                // Every copy is built from the service results before any of them is added to the
                // resource.
                foreach (AccessBlock abToAdd in absToAdd)
                {
                    clinic.Resource.AddAccessBlock(abToAdd.StartTime, abToAdd.EndTime, abToAdd.Slots, abToAdd.AccessType);
                }

            }

            DomainEvents.Raise<ClinicConfigurationChanged>(new ClinicConfigurationChanged
            {
                ClinicId = message.ClinicId,
                ResourceId = clinic.Resource.Id.ToString()
            });
            repository.SaveChanges(clinic);

            // The signal is built after the save, and its week fields are the message's own, not
            // the shifted ones.
            var signalBlockChange = new SignalAccessBlockChanged();
            signalBlockChange.ResourceId = clinic.Resource.Id.ToString();
            signalBlockChange.WeekStartDateTime = message.WeekStartDateTime;
            signalBlockChange.WeekEndDateTime = message.WeekEndDateTime;
            DomainEvents.Raise<SignalAccessBlockChanged>(signalBlockChange);


            bus.Reply(new MessageResponse(message.MessageId, clinic.Id.ToString(), ResponseType.Success, null));
        }
    }
}
