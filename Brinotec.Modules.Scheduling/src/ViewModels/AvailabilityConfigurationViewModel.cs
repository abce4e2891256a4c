/*
 * Edits the weekly access blocks of one clinic resource. Initialize reads the HospitalLocationId
 * and ResourceId navigation parameters, loads the resource's name and the active access types, and
 * loads the week of SelectedDate. Each loaded AccessBlock becomes a ScheduleViewAppointment placed
 * on the matching weekday of the shown week, and the blocks dictionary maps each item back to its
 * block. Saving or removing first checks the edit, then goes through Send, which stamps the clinic
 * and week onto the message. In a week that only follows an earlier pattern, Send turns a
 * this-week-only change into an add of the whole week. After a successful save the form resets and
 * the week is reloaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using FluentDateTime;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// The weekly access blocks of one clinic resource (navigation parameters HospitalLocationId
    /// and ResourceId): the blocks of the chosen week (GET AccessBlocks/GetAccessBlock) are
    /// added, changed and removed with AddAccessBlocks, ChangeAccessBlocks and
    /// RemoveAccessBlocks, for this week only or for the weeks that follow the pattern.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AvailabilityConfigurationViewModel : NavigationAwareViewModel
    {
        /// <summary>
        /// Links each schedule item shown to the block it came from; keyed by the item instance and
        /// rebuilt on every load, so an item from an earlier load no longer finds its block.
        /// </summary>
        private readonly Dictionary<ScheduleViewAppointment, AccessBlock> blocks = new Dictionary<ScheduleViewAppointment, AccessBlock>();
        private DateTime selectedDate = DateTime.Today;
        private ScheduleViewAppointment selectedAccessBlock;
        private List<AccessType> accessTypes = new List<AccessType>();
        private string accessTypeId;
        private DateTime startTime;
        private DateTime endTime;
        /// <summary>
        /// Starts at 1, the same default OnNewAccessBlock restores.
        /// </summary>
        private int slots = 1;
        private bool willChangeAffectThisWeekOnly;
        private string title;

        public AvailabilityConfigurationViewModel()
        {
            AccessBlocks = new ObservableCollection<ScheduleViewAppointment>();
            Resource = new GroupHeaderModel { ResourceType = "Resource" };
            var resourceType = new ResourceType { Name = "Resource", DisplayName = "Clinic" };
            resourceType.Resources.Add(Resource);
            ResourceTypes = new ObservableCollection<IResourceType> { resourceType };
            ConfirmationRequest = new InteractionRequest<Confirmation>();
            ErrorNotificationRequest = new InteractionRequest<Confirmation>();
            NewAccessBlockCommand = new DelegateCommand(OnNewAccessBlock);
            SaveAccessBlockCommand = new DelegateCommand(OnSaveAccessBlock);
            RemoveAccessBlockCommand = new DelegateCommand(OnRemoveAccessBlock);
            RefreshCommand = new DelegateCommand(LoadWeek);
        }

        public string HospitalLocationId { get; private set; }

        public string ResourceId { get; private set; }

        public string Title
        {
            get { return title; }
            set { title = value; RaisePropertyChanged(() => Title); }
        }

        public GroupHeaderModel Resource { get; private set; }

        public ObservableCollection<IResourceType> ResourceTypes { get; private set; }

        /// <summary>
        /// The blocks of the week, one schedule item each.
        /// </summary>
        public ObservableCollection<ScheduleViewAppointment> AccessBlocks { get; private set; }

        public InteractionRequest<Confirmation> ConfirmationRequest { get; private set; }

        public InteractionRequest<Confirmation> ErrorNotificationRequest { get; private set; }

        /// <summary>
        /// A day of the week shown; choosing another week loads its blocks.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set
            {
                // Compared before the field is overwritten, so moving within the same
                // Sunday-to-Saturday week changes the date without a reload.
                var weekChanged = value.StartOfWeek(DayOfWeek.Sunday) != selectedDate.StartOfWeek(DayOfWeek.Sunday);
                selectedDate = value;
                RaisePropertyChanged(() => SelectedDate);
                RaisePropertyChanged(() => WeekStart);
                // ResourceId is null until Initialize, so dates set before navigation never start
                // a load.
                if (weekChanged && ResourceId != null)
                {
                    LoadWeek();
                }
            }
        }

        public DateTime WeekStart
        {
            get { return SelectedDate.StartOfWeek(DayOfWeek.Sunday); }
        }

        public DateTime WeekEnd
        {
            get { return SelectedDate.EndOfWeek(DayOfWeek.Saturday); }
        }

        /// <summary>
        /// True when the week has no blocks of its own and shows those of an earlier week.
        /// </summary>
        public bool IsInheritedWeek
        {
            // Also true for a week with no blocks at all, since All over an empty set is true; a
            // this-week-only change there is sent as an add.
            get { return blocks.Values.All(x => x.StartTime.Date < WeekStart.Date); }
        }

        public List<AccessType> AccessTypes
        {
            get { return accessTypes; }
            set { accessTypes = value; RaisePropertyChanged(() => AccessTypes); }
        }

        /// <summary>
        /// The block being edited; none selected means a new block.
        /// </summary>
        public ScheduleViewAppointment SelectedAccessBlock
        {
            get { return selectedAccessBlock; }
            set
            {
                selectedAccessBlock = value;
                RaisePropertyChanged(() => SelectedAccessBlock);
                AccessBlock block;
                // Only an item found in the dictionary fills the form. Setting null, or an item
                // from an earlier load, leaves the previous field values; OnNewAccessBlock resets
                // them itself after clearing the selection.
                if (value != null && blocks.TryGetValue(value, out block))
                {
                    // A block without an access type leaves the type empty, which
                    // OnSaveAccessBlock rejects as a required field.
                    AccessTypeId = block.AccessType != null ? block.AccessType.ID.ToString() : null;
                    StartTime = value.Start;
                    EndTime = value.End;
                    Slots = block.Slots;
                }
            }
        }

        public string AccessTypeId
        {
            get { return accessTypeId; }
            set { accessTypeId = value; RaisePropertyChanged(() => AccessTypeId); }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; RaisePropertyChanged(() => StartTime); }
        }

        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; RaisePropertyChanged(() => EndTime); }
        }

        public int Slots
        {
            get { return slots; }
            set { slots = value; RaisePropertyChanged(() => Slots); }
        }

        public bool WillChangeAffectThisWeekOnly
        {
            get { return willChangeAffectThisWeekOnly; }
            set { willChangeAffectThisWeekOnly = value; RaisePropertyChanged(() => WillChangeAffectThisWeekOnly); }
        }

        public ICommand NewAccessBlockCommand { get; private set; }

        public ICommand SaveAccessBlockCommand { get; private set; }

        public ICommand RemoveAccessBlockCommand { get; private set; }

        public ICommand RefreshCommand { get; private set; }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            HospitalLocationId = navigationContext.Parameters["HospitalLocationId"];
            ResourceId = navigationContext.Parameters["ResourceId"];
            Resource.ResourceName = ResourceId;
            // Resets the form to a new block for today, 08:00 to 12:00, before anything is loaded.
            OnNewAccessBlock();

            IsBusy = true;
            // The parameters request fills the group header name and the title; it never touches
            // IsBusy, which LoadWeek clears.
            DataQueryService.GetDataItem<AvailibilityConfigurationParameters>("AvailibilityConfigurationParameter", ResourceId).Subscribe(
                x =>
                    {
                        Resource.DisplayName = x.Name;
                        Title = "Availability - " + x.Name;
                    });
            // All types are fetched with the "~all" search; inactive ones are dropped and the rest
            // sorted by name for the type picker.
            DataQueryService.GetDataItems<AccessType>("AccessType", "Search", "~all").ToList().Subscribe(
                list => AccessTypes = list.Where(x => !x.Inactive).OrderBy(x => x.Name).ToList());
            // The week of the current SelectedDate, today's week unless changed before Initialize.
            LoadWeek();
        }

        public override string ToString()
        {
            return "Availability Configuration";
        }

        /// <summary>
        /// Loads the blocks that apply to each day of the week (its own, or the same weekday of
        /// the latest earlier week that has blocks).
        /// </summary>
        private void LoadWeek()
        {
            var weekStart = WeekStart;
            var weekEnd = WeekEnd;
            IsBusy = true;
            // The dates go as yyyy-MM-dd. The last path part is a new Guid on every call, so no
            // two requests for the same week share a path.
            DataQueryService.GetDataItems<AccessBlockCache>("AccessBlocks", new[] { "GetAccessBlock", ResourceId, weekStart.ToString("yyyy-MM-dd"), weekEnd.ToString("yyyy-MM-dd"), Guid.NewGuid().ToString() })
                .ToList()
                .Subscribe(list =>
                    {
                        var cache = list.FirstOrDefault();
                        // Only the first cache entry is used. A missing entry, or a null from
                        // GetApplicableBlocks, shows an empty week.
                        var weekBlocks = cache != null
                                             ? Brinotec.Modules.Scheduling.Service.AccessBlockUtility.GetApplicableBlocks(cache.AccessBlocks, weekStart, weekEnd) ?? Enumerable.Empty<AccessBlock>()
                                             : Enumerable.Empty<AccessBlock>();
                        ShowBlocks(weekBlocks, weekStart);
                        // Cleared on success here and on error in the second handler.
                        IsBusy = false;
                    }, e => IsBusy = false);
        }

        private void ShowBlocks(IEnumerable<AccessBlock> weekBlocks, DateTime weekStart)
        {
            blocks.Clear();
            AccessBlocks.Clear();
            foreach (var block in weekBlocks)
            {
                // The weekday's number places the block in the shown week, because week days count
                // from Sunday (0) to Saturday (6). A block stored for a Wednesday three weeks
                // earlier, 09:00–11:00, type Intake, 2 slots, shows on weekStart plus 3 days,
                // 09:00–11:00, as "Intake (2)".
                var day = weekStart.Date.AddDays((int)block.StartTime.DayOfWeek);
                var item = new ScheduleViewAppointment
                    {
                        Start = day + block.StartTime.TimeOfDay,
                        End = day + block.EndTime.TimeOfDay,
                        Subject = (block.AccessType != null ? block.AccessType.Name : string.Empty) + " (" + block.Slots + ")"
                    };
                item.Resources.Add(Resource);
                // Stored under the new item so SelectedAccessBlock, Save, Remove and Send can find
                // the block behind what the user clicks.
                blocks[item] = block;
                AccessBlocks.Add(item);
            }

            // Raised after the rebuild so the inherited-week indicator matches the blocks now
            // held.
            RaisePropertyChanged(() => IsInheritedWeek);
        }

        private void OnNewAccessBlock()
        {
            SelectedAccessBlock = null;
            // Times are taken on SelectedDate's day; OnSaveAccessBlock checks them with
            // CheckBlock.
            StartTime = SelectedDate.Date.AddHours(8);
            EndTime = SelectedDate.Date.AddHours(12);
            Slots = 1;
        }

        /// <summary>
        /// A block must lie within one day and must not overlap another block of that day.
        /// </summary>
        public static string CheckBlock(DateTime start, DateTime end, IEnumerable<ScheduleViewAppointment> otherBlocks)
        {
            // Start and end must fall on the same calendar day, and end must come after start. For
            // example, 22:00 to 00:00 the next day, or 10:00 to 10:00, is rejected.
            if (start.Date != end.Date || end <= start)
            {
                return ConfirmationStrings.AccessBlockCannotSpanMultipleDays;
            }

            // Half-open overlap test: against another block from 11:00 to 13:00, a block from
            // 08:00 to 12:00 overlaps, but one from 08:00 to 11:00 only touches it and passes.
            if (otherBlocks.Any(x => x.Start < end && x.End > start))
            {
                return ConfirmationStrings.AccessBlockOverlap;
            }

            return null;
        }

        private void OnSaveAccessBlock()
        {
            var editing = SelectedAccessBlock;
            // The block being edited is left out, so moving it within its own old time range is
            // not counted as an overlap.
            var error = CheckBlock(StartTime, EndTime, AccessBlocks.Where(x => x != editing));
            if (error != null || string.IsNullOrEmpty(AccessTypeId))
            {
                // A time error takes precedence; if the times are valid, a missing access type is
                // reported as a required field.
                ErrorNotificationRequest.Raise(new Confirmation { Title = ToString(), Content = error ?? ValidationResources.RequiredField });
                return;
            }

            if (editing == null)
            {
                // No selected block means a new one: an add with one entry, with nothing marked as
                // changed or removed.
                Send(new AddAccessBlocks { AccessBlocks = new List<AddAccessBlock> { new AddAccessBlock { AccessTypeId = AccessTypeId, StartDateTime = StartTime, EndDateTime = EndTime, Slots = Slots } } },
                     null, null);
                return;
            }

            // Carries the existing block's ID and passes the edited item to Send, which uses it to
            // swap in the new values if the change turns into an add.
            Send(new ChangeAccessBlocks { AccessBlocks = new List<ChangeAccessBlock> { new ChangeAccessBlock { AccessBlockId = blocks[editing].ID, AccessTypeId = AccessTypeId, StartDateTime = StartTime, EndDateTime = EndTime, Slots = Slots } } },
                 editing, null);
        }

        private void OnRemoveAccessBlock()
        {
            // Read before the confirmation is raised, so the dialog's callback removes the block
            // that was selected when the user asked, even if the selection changes meanwhile.
            var removing = SelectedAccessBlock;
            if (removing == null)
            {
                return;
            }

            ConfirmationRequest.Raise(new Confirmation { Title = "Remove Access Block", Content = "Are you sure you want to remove this access block?" }, c =>
                {
                    if (c.Confirmed)
                    {
                        Send(new RemoveAccessBlocks { AccessBlocks = new List<RemoveAccessBlock> { new RemoveAccessBlock { AccessBlockId = blocks[removing].ID } } }, null, removing);
                    }
                });
        }

        /// <summary>
        /// A change for this week only, in a week that only follows an earlier week's pattern,
        /// gives the week blocks of its own: the pattern's blocks dated in this week, with the
        /// change applied, are added instead.
        /// </summary>
        private void Send(IMessage message, ScheduleViewAppointment changed, ScheduleViewAppointment removed)
        {
            if (WillChangeAffectThisWeekOnly && IsInheritedWeek)
            {
                var add = new AddAccessBlocks { AccessBlocks = new List<AddAccessBlock>() };
                // The copies come from the items, which ShowBlocks already dated in the shown
                // week, not from the earlier week's stored times. The removed item is skipped and
                // the changed one takes the form's values, so a remove or change becomes an add of
                // the remaining week.
                foreach (var pair in blocks.Where(x => x.Key != removed))
                {
                    var isChanged = pair.Key == changed;
                    add.AccessBlocks.Add(new AddAccessBlock
                        {
                            AccessTypeId = isChanged ? AccessTypeId : pair.Value.AccessType.ID.ToString(),
                            StartDateTime = isChanged ? StartTime : pair.Key.Start,
                            EndDateTime = isChanged ? EndTime : pair.Key.End,
                            Slots = isChanged ? Slots : pair.Value.Slots
                        });
                }

                // An added block is appended to the copied week. A ChangeAccessBlocks or
                // RemoveAccessBlocks is dropped here, since its effect is already in the copy.
                var added = message as AddAccessBlocks;
                if (added != null)
                {
                    add.AccessBlocks.AddRange(added.AccessBlocks);
                }

                message = add;
            }

            // Each message type gets the same clinic and week fields; the flag is sent as set, so
            // the pattern path sends an add marked this-week-only.
            if (message is AddAccessBlocks addBlocks)
            {
                addBlocks.ClinicId = HospitalLocationId;
                addBlocks.WillChangeAffectThisWeekOnly = WillChangeAffectThisWeekOnly;
                addBlocks.WeekStartDateTime = WeekStart;
                addBlocks.WeekEndDateTime = WeekEnd;
            }
            else if (message is ChangeAccessBlocks changeBlocks)
            {
                changeBlocks.ClinicId = HospitalLocationId;
                changeBlocks.WillChangeAffectThisWeekOnly = WillChangeAffectThisWeekOnly;
                changeBlocks.WeekStartDateTime = WeekStart;
                changeBlocks.WeekEndDateTime = WeekEnd;
            }
            else if (message is RemoveAccessBlocks removeBlocks)
            {
                removeBlocks.ClinicId = HospitalLocationId;
                removeBlocks.WillChangeAffectThisWeekOnly = WillChangeAffectThisWeekOnly;
                removeBlocks.WeekStartDateTime = WeekStart;
                removeBlocks.WeekEndDateTime = WeekEnd;
            }

            IsBusy = true;
            // Only the first response decides the outcome. IsBusy is cleared both in the result
            // handler and on completion.
            MessageService.Execute(message).Subscribe(res =>
                {
                    IsBusy = false;
                    // On success a ClinicConfigurationChangedEvent is published for the clinic,
                    // the form is reset to a new block, and the week is fetched again.
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        EventAggregator.Publish(new ClinicConfigurationChangedEvent { ClinicId = HospitalLocationId });
                        OnNewAccessBlock();
                        LoadWeek();
                    }
                    else
                    {
                        // The code's localized text, or "Error!" when the resources hold none for
                        // it.
                        ErrorNotificationRequest.Raise(new Confirmation { Title = ToString(), Content = SchedulingErrorStrings.ResourceManager.GetString(res[0].ResponseCode) ?? "Error!" });
                    }
                }, () => IsBusy = false);
        }
    }
}
