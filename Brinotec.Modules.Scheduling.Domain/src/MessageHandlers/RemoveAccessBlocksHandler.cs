/*
 * Handles RemoveAccessBlocks by removing each listed block id from the clinic's resource. When
 * WillChangeAffectThisWeekOnly is set, it queries the scheduling service for the next week and
 * re-adds copies of the blocks found there on matching weekdays. ClinicConfigurationChanged is
 * raised before the save and SignalAccessBlockChanged after it, and then the reply carries the
 * clinic id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Modules.Scheduling.Service;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
   /// <summary>
   /// Removes the listed access blocks from a clinic resource and can give the following week, as
   /// blocks of its own, those it repeated before the change.
   /// </summary>
   public class RemoveAccessBlocksHandler : IMessageHandler<RemoveAccessBlocks>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;
        private readonly ISchedulingService service;
        public RemoveAccessBlocksHandler(IDomainRepository repository, IBus bus, ISchedulingService service)
        {
            _repository = repository;
            _bus = bus;
            this.service = service;
        }

        public void Handle(RemoveAccessBlocks message)
        {
            var clinic = _repository.GetById<Clinic>(Convert.ToInt64(message.ClinicId));

            foreach (var accessBlock in message.AccessBlocks)
            {
                // Every removal is done before the next-week query and before any re-adding.
                clinic.Resource.RemoveAccessBlock(accessBlock.AccessBlockId);
            }
            if (message.WillChangeAffectThisWeekOnly)
            {


                // Both bounds move one week forward; for example, a week of the 1st to the 7th
                // becomes the 8th to the 14th.
                var start = message.WeekStartDateTime.AddDays(7);
                var end = message.WeekEndDateTime.AddDays(7);
                // Only results with a StartTime earlier than the next week's start are kept.
                var result = service.GetAccessBlocks(clinic.Resource.Id.ToString(), start, end).Where(x => x.StartTime < start);
                var list = new List<AccessBlock>();
                var dateRange = AccessBlockUtility.GetDateRange(start, end);
                foreach (var item in result)
                {
                    var startTime = item.StartTime;
                    var endTime = item.EndTime;
                    // The block is moved to the day in the next week with the same weekday,
                    // keeping its time of day to the second: Tuesday 3rd 09:00–10:00 becomes
                    // Tuesday 10th 09:00–10:00. If no day matches, the default DateTime date is
                    // used.
                    var date = dateRange.FirstOrDefault(x => x.DayOfWeek == startTime.DayOfWeek);
                                list.Add(new AccessBlock
                                {
                                    AccessType = item.AccessType,
                                    Resource = item.Resource,
                                    Slots = item.Slots,
                                    ID=null,
                                    StartTime =new DateTime(date.Year,date.Month,date.Day,startTime.Hour,startTime.Minute,startTime.Second),
                                    EndTime = new DateTime (date.Year,date.Month,date.Day,endTime.Hour,endTime.Minute,endTime.Second)
                                });
                }
                // Copies are collected first and added once the query result has been fully
                // enumerated. Each copy passes only its times, slots and access type.
                foreach (var accessBlock in list)
                {
                    clinic.Resource.AddAccessBlock(accessBlock.StartTime, accessBlock.EndTime, accessBlock.Slots, accessBlock.AccessType);
                }
            }
            var customDomainEvent = new ClinicConfigurationChanged()
            {
                ClinicId = message.ClinicId,
                ResourceId = clinic.Resource.Id.ToString()                
            };
            // Raised before SaveChanges, with the resource id included.
            DomainEvents.Raise(customDomainEvent);
            _repository.SaveChanges(clinic);

            // Carries the original week bounds, not the shifted ones.
            DomainEvents.Raise(new SignalAccessBlockChanged()
            {
                ResourceId = clinic.Resource.Id.ToString(),
                WeekStartDateTime = message.WeekStartDateTime,
                WeekEndDateTime = message.WeekEndDateTime
            });
            _bus.Reply(new MessageResponse(message.MessageId, clinic.Id.ToString(), Common.Messages.ResponseType.Success));
        }
    }
}
