/*
 * Cuts a temporary block out of a clinic resource's weekly access blocks, then replies on the bus.
 * The handler loads the clinic and fetches the week's access blocks through ISchedulingService.
 * Blocks on the block's weekday that overlap the block window are removed, shortened or split.
 * When those blocks are not dated on the block's own date, every fetched block is first copied
 * onto the requested week's dates, and the cut is applied to the copies before they are added. If
 * next week's blocks equal this week's, this week's blocks are copied into next week, then the
 * clinic is saved and two change events are raised.
 */
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using System.Linq;

using System;
using System.Collections.Generic;
using Brinotec.Infrastructure.Events;
using Brinotec.Common.Messages;
using Messages_AddAvailabilityTemporaryBlock = Brinotec.Modules.Scheduling.Messages.AddAvailabilityTemporaryBlock;
using Messages_AddAccessBlock = Brinotec.Modules.Scheduling.Messages.AddAccessBlock;
using Brinotec.Modules.Scheduling.Service;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Common;
using Brinotec.Modules.Scheduling.Services;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{    
    public class AddAvailabilityTemporaryBlockHandler : IMessageHandler<Brinotec.Modules.Scheduling.Messages.AddAvailabilityTemporaryBlock>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        private readonly ISchedulingService service;

        
        public AddAvailabilityTemporaryBlockHandler(IDomainRepository repository, IBus bus, ISchedulingService service)
        {
            this.repository = repository;
            this.bus = bus;

            this.service = service;
        }

        public void Handle(Brinotec.Modules.Scheduling.Messages.AddAvailabilityTemporaryBlock message)
        {
            #region Get Clinic
            // A null or empty ClinicId leaves clinic null, which skips all block work and events,
            // so only the bare reply at the end is sent. A non-numeric ClinicId makes long.Parse
            // throw before any reply.
            Clinic clinic = !string.IsNullOrEmpty(message.ClinicId) ? this.repository.GetById<Clinic>(long.Parse(message.ClinicId)) : null;
            #endregion

            #region AvailabilityLogic
            if (clinic != null)
            {
                #region GetExistingAccessBlock
                // accessBlocks is fetched once, and the code below never modifies its items. It
                // drives the weekday cut, the copy in the else branch and the next-week
                // comparison, so all three see the blocks as they were before this message.
                var accessBlocks = service.GetAccessBlocks(clinic.Resource.Id.ToString(), message.WeekStartDateTime, message.WeekEndDateTime);

                // Only the weekday is compared here, so this list can hold blocks from any date on
                // the same weekday as the block start. The date check below picks which path
                // handles them.
                var dayAccessBlocks = accessBlocks.Where(x => x.StartTime.DayOfWeek == message.StartOfBlockDateTime.DayOfWeek).ToList();
                #endregion
                
                // With no blocks on that weekday nothing is cut or copied for this week, but the
                // next-week check below still runs.
                if (dayAccessBlocks.Count > 0)
                {
                    // Only the first weekday block's date is checked. If it matches the block's
                    // date, the blocks are edited on the resource by ID; otherwise the else branch
                    // copies all fetched blocks onto the requested week.
                    if (dayAccessBlocks[0].StartTime.Date == message.StartOfBlockDateTime.Date)
                    {
                        //---------1---------
                        foreach (var item in dayAccessBlocks.Where(x =>
                          (x.StartTime >= message.StartOfBlockDateTime && x.EndTime <= message.EndOfBlockDateTime)
                          ).ToList())
                        {
                            // Case 1: a block lying wholly inside the window is deleted. Each
                            // handled block is taken out of dayAccessBlocks so later cases skip
                            // it, and the ToList snapshot lets the list change during the loop.
                            clinic.Resource.RemoveAccessBlock(item.ID);
                            dayAccessBlocks.Remove(item);
                        }

                        //---------2---------
                        foreach (var item in dayAccessBlocks.Where(x =>
                           (x.StartTime < message.StartOfBlockDateTime && x.EndTime > message.EndOfBlockDateTime)
                           ).ToList())
                        {
                            // Case 2: a block covering the whole window keeps its start and now
                            // ends at the window start. A new block with the same slots and access
                            // type runs from the window end to its old end, so 08:00–12:00 cut by
                            // 10:00–11:00 becomes 08:00–10:00 plus 11:00–12:00. This case must run
                            // before cases 3 and 4, which would otherwise catch such a block and
                            // trim only one side.
                            clinic.Resource.ChangeAccessBlock(item.ID, item.StartTime, message.StartOfBlockDateTime, item.Slots, item.AccessType);
                            clinic.Resource.AddAccessBlock(message.EndOfBlockDateTime, item.EndTime, item.Slots, item.AccessType);
                            dayAccessBlocks.Remove(item);
                        }

                        //---------3---------
                        foreach (var item in dayAccessBlocks.Where(x =>
                           (x.StartTime < message.EndOfBlockDateTime && x.EndTime > message.EndOfBlockDateTime)
                           ).ToList())
                        {
                            // Case 3: a block running past the window end now starts at the window
                            // end, so 10:30–12:00 cut by 10:00–11:00 becomes 11:00–12:00.
                            clinic.Resource.ChangeAccessBlock(item.ID, message.EndOfBlockDateTime, item.EndTime, item.Slots, item.AccessType);
                            dayAccessBlocks.Remove(item);
                        }

                        //---------4---------
                        foreach (var item in dayAccessBlocks.Where(x =>
                          (x.StartTime < message.StartOfBlockDateTime && x.EndTime > message.StartOfBlockDateTime)
                          ).ToList())
                        {
                            // Case 4: a block overlapping the window start now ends there, so
                            // 09:00–10:30 becomes 09:00–10:00. A block that only touches the
                            // window, ending exactly at its start or starting at its end, matches
                            // no case and stays as it is.
                            clinic.Resource.ChangeAccessBlock(item.ID, item.StartTime, message.StartOfBlockDateTime, item.Slots, item.AccessType);
                            dayAccessBlocks.Remove(item);
                        }
                    }
                    else
                    {
                        // Copies are built of every fetched block, not just the weekday ones, so
                        // the whole week is written onto the requested week's dates. Each copy has
                        // a null ID and is later added as a new block.
                        List<AccessBlock> newAccessBlocks = new List<AccessBlock>();
                        List<DateTime> dates = AccessBlockUtility.GetDateRange(message.WeekStartDateTime, message.WeekEndDateTime);
                        foreach (var item in accessBlocks)
                        {
                            var abStartTime = item.StartTime;
                            var abEndTime = item.EndTime;
                            // Each copy goes to the requested-week date with the same weekday and
                            // keeps its time of day to the second. If the range has no such
                            // weekday, date is default(DateTime) and the copy falls in year 1.
                            var date = dates.FirstOrDefault(x => x.DayOfWeek == abStartTime.DayOfWeek);

                            newAccessBlocks.Add(new AccessBlock
                            {
                                AccessType = item.AccessType,
                                Resource = item.Resource,
                                Slots = item.Slots,
                                ID = null,
                                StartTime = new DateTime(date.Year, date.Month, date.Day, abStartTime.Hour, abStartTime.Minute, abStartTime.Second),
                                EndTime = new DateTime(date.Year, date.Month, date.Day, abEndTime.Hour, abEndTime.Minute, abEndTime.Second)
                            });



                        }

                        // Only copies whose DayOfWeek equals the block start's weekday are cut.
                        // matching shares its objects with newAccessBlocks, so a change to an item
                        // shows in both lists.
                        var matching = newAccessBlocks.Where(x => x.DayOfWeek == message.StartOfBlockDateTime.DayOfWeek).ToList();

                        #region Only for same days
                        //---------1---------
                        foreach (var item in matching.Where(x =>
                          (x.StartTime >= message.StartOfBlockDateTime && x.EndTime <= message.EndOfBlockDateTime)
                          ).ToList())
                        {
                            // Case 1 on the copies: a copy inside the window is dropped from both
                            // lists and is never added to the resource.
                            newAccessBlocks.Remove(item);
                            matching.Remove(item);
                        }

                        //---------2---------
                        foreach (var item in matching.Where(x =>
                           (x.StartTime < message.StartOfBlockDateTime && x.EndTime > message.EndOfBlockDateTime)
                           ).ToList())
                        {
                            // Case 2 on the copies: the tail from the window end to the old end is
                            // added only to newAccessBlocks, not to matching, so cases 3 and 4
                            // cannot cut it again.
                            newAccessBlocks.Add(new AccessBlock
                            {
                                StartTime = message.EndOfBlockDateTime,
                                EndTime = item.EndTime,
                                Slots = item.Slots,
                                AccessType = item.AccessType,
                                Resource = item.Resource
                            });

                            // The head is the same object with EndTime moved to the window start.
                            // The Remove and Add pair only moves it to the end of newAccessBlocks.
                            newAccessBlocks.Remove(item);

                            item.EndTime = message.StartOfBlockDateTime;
                            newAccessBlocks.Add(item);

                            matching.Remove(item);
                        }

                        //---------3---------
                        foreach (var item in matching.Where(x =>
                           (x.StartTime < message.EndOfBlockDateTime && x.EndTime > message.EndOfBlockDateTime)
                           ).ToList())
                        {
                            // Cases 3 and 4 trim a copy as the resource path does, but by changing
                            // StartTime or EndTime on the copy itself.
                            newAccessBlocks.Remove(item);
                            item.StartTime = message.EndOfBlockDateTime;
                            newAccessBlocks.Add(item);
                            matching.Remove(item);
                        }

                        //---------4---------
                        foreach (var item in matching.Where(x =>
                          (x.StartTime < message.StartOfBlockDateTime && x.EndTime > message.StartOfBlockDateTime)
                          ).ToList())
                        {
                            newAccessBlocks.Remove(item);
                            item.EndTime = message.StartOfBlockDateTime;
                            newAccessBlocks.Add(item);
                            matching.Remove(item);
                        }
                        #endregion
                        
                        
                        // Every remaining copy, cut or not, is added to the resource as a new
                        // block. This path removes none of the resource's existing blocks.
                        foreach (var item in newAccessBlocks)
                        {
                            clinic.Resource.AddAccessBlock(item.StartTime, item.EndTime, item.Slots, item.AccessType);
                        }
                    }
                    
                }
                
                #region Weekly Availibility

                //Check for Next week

                var nextWeekStart = message.WeekStartDateTime.AddDays(7);
                // Next week is the same range moved forward by seven days.
                var nextWeekEnd = message.WeekEndDateTime.AddDays(7);

                var nextWeekAccessBlocks = service.GetAccessBlocks(clinic.Resource.Id.ToString(), nextWeekStart, nextWeekEnd);
                
                // SequenceEqual compares the elements in order, using AccessBlock equality,
                // against the blocks fetched before any edit above. Two empty lists count as
                // equal, and then nothing is copied.
                if ((Enumerable.SequenceEqual(accessBlocks, nextWeekAccessBlocks)))
                {

                    // This week's pre-edit blocks are copied onto next week's dates as above and
                    // added as new blocks, so the temporary cut is not carried into next week.
                    List<AccessBlock> newAccessBlocks = new List<AccessBlock>();
                    List<DateTime> dates = AccessBlockUtility.GetDateRange(nextWeekStart, nextWeekEnd);
                    foreach (var item in accessBlocks)
                    {
                        var abStartTime = item.StartTime;
                        var abEndTime = item.EndTime;
                        var date = dates.FirstOrDefault(z => z.DayOfWeek == abStartTime.DayOfWeek);

                        newAccessBlocks.Add(new AccessBlock
                        {
                            AccessType = item.AccessType,
                            Resource = item.Resource,
                            Slots = item.Slots,
                            ID = null,
                            StartTime = new DateTime(date.Year, date.Month, date.Day, abStartTime.Hour, abStartTime.Minute, abStartTime.Second),
                            EndTime = new DateTime(date.Year, date.Month, date.Day, abEndTime.Hour, abEndTime.Minute, abEndTime.Second)
                        });
                    }

                    foreach (var item in newAccessBlocks)
                    {
                        clinic.Resource.AddAccessBlock(item.StartTime, item.EndTime, item.Slots, item.AccessType);
                    }
                    repository.SaveChanges(clinic);
                }
                else
                {
                    // Both branches save the clinic, so the changes made on either path above are
                    // persisted.
                    repository.SaveChanges(clinic);
                }

                #endregion




                // The events are raised only after the save and only when a clinic was found.
                DomainEvents.Raise(new ClinicConfigurationChanged
                {
                    ClinicId = message.ClinicId,
                    ResourceId = clinic.Resource.Id.ToString()
                });
                
            
                
            
                // This event carries the message's week range, not next week's range, even when
                // blocks were copied forward.
                DomainEvents.Raise(new SignalAccessBlockChanged
                {
                    ResourceId = clinic.Resource.Id.ToString(),
                    WeekStartDateTime = message.WeekStartDateTime,
                    WeekEndDateTime = message.WeekEndDateTime
                });
            
            }

            #endregion

            // The reply carries no payload and is sent even when no clinic was found.
            bus.Reply(new MessageResponse(message.MessageId));
        }
    }
}
