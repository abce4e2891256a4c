/*
 * Checks the scheduling rules the client applies before booking, placing availability slots and
 * saving clinic settings and holidays, asserting on the values and notifications that view models
 * and helpers give. Two nested server classes drive the asynchronous cases. Unreachable fails
 * every query and command at once with one error text. SlowHost, derived from it, hands the
 * holiday query a subject that the test feeds by hand, and it keeps commands without answering.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Xml.Linq;
using Brinotec.Client.Infrastructure.Messages;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Behaviors;
using Brinotec.Modules.Scheduling.ExtensionMethods;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Telerik.Windows.Controls;
using Xunit;

namespace Brinotec.Modules.Scheduling.Client.Tests
{
    /// <summary>
    /// The rules the schedule applies before it books, places slots and saves blocks, without
    /// WPF drawing anything.
    /// </summary>
    public class ViewModelRuleTests
    {
        /// <summary>
        /// The slot test checks that each generated slot refers to this same instance.
        /// </summary>
        private static readonly IResource Clinic = new GroupHeaderModel { ResourceName = "7-10", DisplayName = "PRIMARY CARE", ResourceType = "Resource" };

        [Fact]
        public void BookingIsAnOverbookOutsideTheBlocksOrWhenTheBlockIsFull()
        {
            Assert.False(new OverbookCheck { Allowed = 2, Conflicts = 1 }.IsOverbookRequired());
            Assert.True(new OverbookCheck { Allowed = 2, Conflicts = 2 }.IsOverbookRequired());
            Assert.True(new OverbookCheck { Allowed = -1 }.IsOverbookRequired());
            Assert.True(new OverbookCheck { Allowed = 2, IsPreventAccess = true }.IsOverbookRequired());
            Assert.True(new OverbookCheck { Allowed = 2, IsHoliday = true }.IsOverbookRequired());
        }

        [Fact]
        public void OnlyAMasterOverbookGoesPastTheDayLimitOrOutsideTheBlocks()
        {
            // A full block with the overbook right, a day limit of two and one overbook so far may
            // go ahead after a question. At two overbooks, only MasterOverbook lets it pass.
            // Outside the blocks, the plain overbook right is refused for a new booking and for a
            // reschedule alike.
            string reason;
            var full = new OverbookCheck { Allowed = 1, Conflicts = 1, Overbook = true, MaxOverbooksPerDay = 2, OverbookCount = 1 };
            Assert.True(full.CanOverbook(out reason));
            Assert.Equal("Maximum number of appointments reached. Do you want to continue scheduling?", reason);

            full.OverbookCount = 2;
            Assert.False(full.CanOverbook(out reason));
            Assert.Equal("Maximum number of overbooks reached. Unable to schedule appointment.", reason);

            full.MasterOverbook = true;
            Assert.True(full.CanOverbook(out reason));
            Assert.Equal("Maximum number of overbooks reached. Would you like to continue.", reason);

            var outside = new OverbookCheck { Allowed = -1, Overbook = true, MaxOverbooksPerDay = 5 };
            Assert.False(outside.CanOverbook(out reason));
            Assert.False(outside.CanOverbook(out reason, ScheduleAction.Reschedule));
            Assert.StartsWith("We are sorry but this slot is at its maximum number of over-books", reason);

            // A full block with no overbook right is refused.
            Assert.False(new OverbookCheck { Allowed = 1, Conflicts = 1, MaxOverbooksPerDay = 5 }.CanOverbook(out reason));
        }

        [Fact]
        public void ScheduleItemsFollowTheAppointmentStatus()
        {
            // A blank appointment counts as scheduled. A start later today is expected not to
            // count as future, while one tomorrow does.
            var item = new ScheduleViewAppointment { Start = DateTime.Today.AddHours(9), AppointmentData = new Appointment() };
            Assert.True(item.IsScheduled());
            Assert.False(item.IsInFuture());

            item.AppointmentData.CheckedIn = DateTime.Today.AddHours(9);
            Assert.True(item.IsCheckedIn());
            item.AppointmentData.CheckedOut = DateTime.Today.AddHours(10);
            Assert.True(item.IsCheckedOut());

            // The test treats status "PC" as cancelled by the patient and not by the clinic, and
            // "N" as a no-show.
            item.AppointmentData.Status = new PatientAppointmentStatus { Id = "PC" };
            Assert.True(item.IsCancelled() && item.IsCancelledBypatient() && !item.IsCancelledByClininc());
            item.AppointmentData.Status = new PatientAppointmentStatus { Id = "N" };
            Assert.True(item.IsNoShow());

            Assert.True(new ScheduleViewAppointment { Start = DateTime.Today.AddDays(1) }.IsInFuture());
        }

        [Fact]
        public void AccessBlocksAreRepeatedByWeekdayAndHolidaysGetTheirDay()
        {
            var sunday = new DateTime(2024, 1, 7);
            // The pattern is the week from this Sunday: an open Monday block from 8 to 12 with two
            // slots, and a Wednesday block from 13 to 16 that prevents access.
            var pattern = new List<AccessBlock>
                {
                    new AccessBlock { ID = "1", StartTime = sunday.AddDays(1).AddHours(8), EndTime = sunday.AddDays(1).AddHours(12), Slots = 2, AccessType = new AccessType { Name = "OPEN" } },
                    new AccessBlock { ID = "2", StartTime = sunday.AddDays(3).AddHours(13), EndTime = sunday.AddDays(3).AddHours(16), Slots = 1, AccessType = new AccessType { Name = "BLOCKED", PreventAccess = true } }
                };
            var laterWeek = sunday.AddDays(14);
            var holidays = new[] { new Holiday { DateTime = laterWeek.AddDays(1), Name = "MARTIN LUTHER KING JR DAY" } };

            List<HolidaySlot> holidaySlots;
            // Asking for the Sunday-to-Saturday week two weeks later repeats the blocks on the
            // same weekdays and hours, each tied to Clinic. The Monday holiday keeps the Monday
            // block and comes back separately through holidaySlots.
            var slots = ResourceSlotUtility.GetAvailabilitySlots(pattern, laterWeek, laterWeek.AddDays(6), Clinic, holidays, out holidaySlots).Cast<AccessBlockSlot>().ToList();

            Assert.Equal(2, slots.Count);
            Assert.Equal(laterWeek.AddDays(1).AddHours(8), slots[0].Start);
            Assert.Equal(laterWeek.AddDays(1).AddHours(12), slots[0].End);
            Assert.Equal(2, slots[0].NumberOfSlots);
            Assert.Equal(laterWeek.AddDays(3).AddHours(13), slots[1].Start);
            Assert.True(slots[1].PreventAccess);
            Assert.Same(Clinic, slots[0].Resources.Single());

            // The holiday slot spans its whole day, from midnight to the next midnight.
            Assert.Equal(laterWeek.AddDays(1), holidaySlots.Single().Start);
            Assert.Equal(laterWeek.AddDays(2), holidaySlots.Single().End);
        }

        [Fact]
        public void TheScheduleLoadsTheDayTheWeekOrTheMonthOfTheSelectedDate()
        {
            // The selected date is a Wednesday, the 10th, at 15:00. Day mode, the default, gives
            // that day; week mode gives Sunday the 7th to Saturday the 13th; month mode gives the
            // 1st to the 31st. Only the end's date is compared.
            var state = new SchedulerStateViewModel { SelectedDate = new DateTime(2024, 1, 10, 15, 0, 0) };
            DateTime start, end;

            state.GetDateRange(out start, out end);
            Assert.Equal(new DateTime(2024, 1, 10), start);
            Assert.Equal(new DateTime(2024, 1, 10), end.Date);

            state.CurrentViewMode = ScheduleViewMode.Week;
            state.GetDateRange(out start, out end);
            Assert.Equal(new DateTime(2024, 1, 7), start);
            Assert.Equal(new DateTime(2024, 1, 13), end.Date);

            state.CurrentViewMode = ScheduleViewMode.Month;
            state.GetDateRange(out start, out end);
            Assert.Equal(new DateTime(2024, 1, 1), start);
            Assert.Equal(new DateTime(2024, 1, 31), end.Date);
        }

        [Fact]
        public void ClinicUsersTabIsDirtyWhenARightChanges()
        {
            var user = new ResourceUserModel { User = new Person { Id = "1" }, CanModifyAppointments = true };
            var vm = new UsersConfigViewModel { ResourceUsers = new ObservableCollection<ResourceUserModel> { user } };
            Assert.False(vm.Dirty());

            // A change inside an item already in the collection must make the tab dirty, not only
            // a change to the list.
            user.CanOverbook = true;
            Assert.True(vm.Dirty());
        }

        [Fact]
        public void AppointmentButtonsAskAgainWhenTheSelectionChanges()
        {
            var vm = new PatientAppointmentsViewModel();
            var asked = 0;
            vm.CheckInAppointmentCommand.CanExecuteChanged += (s, e) => asked++;

            // Adding to the selection must raise CanExecuteChanged once on the check-in command.
            vm.SelectedAppointments.Add(new Appointment());

            Assert.Equal(1, asked);
        }

        [Fact]
        public void ClinicEditButtonsAskAgainWhenTheSelectionChanges()
        {
            var vm = new SchedulingConfigurationViewModel();
            var asked = 0;
            vm.EditHospitalLocationCommand.CanExecuteChanged += (s, e) => asked++;
            vm.EditAvailibilityCommand.CanExecuteChanged += (s, e) => asked++;

            // Selecting a clinic with one resource raises CanExecuteChanged once on each command
            // and enables both.
            vm.SelectedHospitalLocation = new SchedulingClinic { Resources = new List<SchedulingResource> { new SchedulingResource() } };

            Assert.Equal(2, asked);
            Assert.True(vm.EditHospitalLocationCommand.CanExecute() && vm.EditAvailibilityCommand.CanExecute());
        }

        [Fact]
        public void AHolidayThatCannotBeLoadedEndsTheWaitWithAnError()
        {
            var vm = new SchedulingHolidayEditViewModel { DataQueryService = new Unreachable() };
            string shown = null;
            vm.ErrorNotificationRequest.Raised += (s, e) => shown = (string)e.Context.Content;

            // The query fails on subscription, so the failure lands inside Initialize. The busy
            // flag must then be cleared, and the notification must carry the exception's message.
            vm.Initialize("12");

            Assert.False(vm.IsBusy);
            Assert.Equal(Unreachable.Error, shown);
        }

        [Fact]
        public void AHolidayDeleteThatFailsEndsTheWait()
        {
            var vm = new SchedulingHolidayConfigurationViewModel { MessageService = new Unreachable(), SelectedHoliday = new Holiday { ID = "12" } };
            // Confirms at once and runs the callback, so the delete reaches the failing message
            // service.
            vm.ConfirmationRequest.Raised += (s, e) => { ((Confirmation)e.Context).Confirmed = true; e.Callback(); };

            vm.DeleteFederalHolidayCommand.Execute(null);

            Assert.False(vm.IsBusy);
        }

        [Fact]
        public void AHolidayLoadedForEditIsNotAChange()
        {
            var host = new SlowHost();
            var vm = new SchedulingHolidayEditViewModel { DataQueryService = host, MessageService = host };
            vm.Initialize("12");
            // The holiday arrives only after Initialize. Saving afterwards must send nothing,
            // because a loaded holiday is not a change.
            host.Holiday.OnNext(new Holiday { ID = "12", Name = "FOUNDERS DAY", DateTime = new DateTime(2031, 3, 14) });
            host.Holiday.OnCompleted();

            vm.ExecuteDefaultValidatingCommandObservable(null);

            Assert.Empty(host.Sent);
        }

        [Fact]
        public void TheScheduleReadsTheNumberOfVisibleDays()
        {
            var element = new RadSchedulerExtension();
            // A new element with nothing set reads zero visible days.
            Assert.Equal(0, RadSchedulerExtension.GetVisibleDays(element));
        }

        /// <summary>
        /// A server whose holiday answer comes after the popup opened; commands are kept, never answered.
        /// </summary>
        private class SlowHost : Unreachable, IDataQueryService, IMessageService
        {
            public readonly Subject<Holiday> Holiday = new Subject<Holiday>();

            public readonly List<IMessage> Sent = new List<IMessage>();

            /// <summary>
            /// SlowHost lists both interfaces again, so interface calls map to these two new
            /// methods, while every other member still comes from Unreachable.
            /// </summary>
            public new IObservable<T> GetDataItem<T>(string resourceName, string uniqueId, bool refresh = false, int minutesInCache = 5) where T : class
            {
                // The cast succeeds only for T of Holiday, or a type IObservable's covariance
                // accepts for it. Any other T throws InvalidCastException.
                return (IObservable<T>)(object)Holiday;
            }

            public new IObservable<List<MessageResponse>> Execute(params IMessage[] messages)
            {
                // Keeps the messages and never answers, so the test sees only whether a save was
                // attempted.
                Sent.AddRange(messages);
                return Observable.Never<List<MessageResponse>>();
            }
        }

        /// <summary>
        /// A server that can't be reached: every query and command fails.
        /// </summary>
        private class Unreachable : IDataQueryService, IMessageService
        {
            public const string Error = "The remote server returned an error: NotFound.";

            public IObservable<T> GetDataItem<T>(string resourceName, string uniqueId, bool refresh = false, int minutesInCache = 5) where T : class
            {
                // Observable.Throw fails each subscriber as soon as it subscribes.
                return Observable.Throw<T>(new InvalidOperationException(Error));
            }

            public IObservable<List<MessageResponse>> Execute(params IMessage[] messages)
            {
                return Observable.Throw<List<MessageResponse>>(new InvalidOperationException(Error));
            }

            /// <summary>
            /// Unexpected calls throw NotSupportedException, so reaching one fails the test.
            /// </summary>
            public IObservable<XElement> GetModuleCatalog() { throw new NotSupportedException(); }

            public IObservable<IList<ReferenceData>> GetReferenceData(string resourceName, string searchText = "~all") { throw new NotSupportedException(); }

            public IQbservable<T> GetDataItems<T>(string resourceName, params string[] filters) where T : class { throw new NotSupportedException(); }

            public IQbservable<T> GetDataItems<T>(string resourceName, string searchText = null) where T : class { throw new NotSupportedException(); }

            public IObservable<IList<T>> GetCachedDataItems<T>(string resourceName, string searchText = null, bool refresh = false, int minutesInCache = 5) where T : class { throw new NotSupportedException(); }

            public void RemoveCachedReferenceData(string resourceName) { throw new NotSupportedException(); }

            public IObservable<TResult> GetData<T, TResult>(string resourceName, T searchParams) where T : class where TResult : class { throw new NotSupportedException(); }
        }
    }
}
