/*
 * Checks the scheduling module's FluentValidation validators directly against filled-in view
 * models, the way the booking, check-in, cancellation and clinic configuration screens validate
 * before saving. Two helpers reduce a validation result to what the asserts need. Failed gives the
 * distinct failing property names in the order the validator reported them. Message gives the text
 * of the first error on one property. Because Failed keeps that order, the expected arrays also
 * pin the order in which each validator's rules run.
 */
using System;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Validators;
using Brinotec.Modules.Scheduling.ViewModels;
using FluentValidation;
using Xunit;

namespace Brinotec.Modules.Scheduling.Client.Tests
{
    /// <summary>
    /// The module's validators, called as the booking and configuration screens call them; the
    /// view models only carry the values (their own Validate waits for dirty tracking).
    /// </summary>
    public class ValidatorTests
    {
        /// <summary>
        /// Distinct collapses several failed rules on one property into one name and keeps
        /// first-seen order, so comparisons against arrays depend on order.
        /// </summary>
        private static string[] Failed<T>(IValidator validator, T viewModel)
        {
            return validator.Validate(viewModel).Errors.Select(e => e.PropertyName).Distinct().ToArray();
        }

        /// <summary>
        /// First throws when the property has no error, so a test that asks for a message also
        /// fails if the rule didn't fire.
        /// </summary>
        private static string Message<T>(IValidator validator, T viewModel, string property)
        {
            return validator.Validate(viewModel).Errors.First(e => e.PropertyName == property).ErrorMessage;
        }

        private static PatientBanner Patient()
        {
            // A banner with an ID is enough to satisfy the booking validator's patient rule.
            return new PatientBanner { ID = "20", Name = "DOE,JOHN", HealthRecordNumber = "1001" };
        }

        [Fact]
        public void BookingNeedsATimeAndAPatientAndOtherInfoWithoutColons()
        {
            var vm = new ScheduleAppointmentViewModel { StartTime = DateTime.Today.AddHours(9), Patient = Patient(), OtherInfo = "Follow up" };
            Assert.Empty(Failed(new ScheduleAppointmentViewModelValidator(), vm));

            // An empty view model fails on the two required fields and nothing else; a null
            // OtherInfo raises no error.
            Assert.Equal(new[] { "StartTime", "Patient" }, Failed(new ScheduleAppointmentViewModelValidator(), new ScheduleAppointmentViewModel()));

            // A semicolon is refused just as a colon is, and the message names both.
            vm.OtherInfo = "Check BP; labs";
            Assert.Contains("no semi-colons or colons", Message(new ScheduleAppointmentViewModelValidator(), vm, "OtherInfo"));
            // A single character is also refused, so OtherInfo has a lower length bound as well as
            // the character rule.
            vm.OtherInfo = "x";
            Assert.Equal(new[] { "OtherInfo" }, Failed(new ScheduleAppointmentViewModelValidator(), vm));
        }

        [Fact]
        public void CheckInTimeMustBeOnTheAppointmentDayAndNotLaterThanNow()
        {
            // The appointment and the check-in are both at midnight today. The check-in is on the
            // appointment's day and not later than now, so it is valid.
            var appointment = new Appointment { AppointmentDateTime = DateTime.Today };
            var vm = new CheckInAppointmentViewModel { Appointment = appointment, CheckinTime = DateTime.Today };
            Assert.Empty(Failed(new CheckInAppointmentViewModelValidator(), vm));

            // A check-in on the day before the appointment breaks the same-day rule.
            vm.CheckinTime = DateTime.Today.AddDays(-1).AddHours(8);
            Assert.Contains("Check-In Date", Message(new CheckInAppointmentViewModelValidator(), vm, "CheckinTime"));

            // Moving the appointment to tomorrow and checking in at its time keeps the same-day
            // rule but puts the check-in after now.
            appointment.AppointmentDateTime = DateTime.Today.AddDays(1).AddHours(8);
            vm.CheckinTime = appointment.AppointmentDateTime;
            Assert.StartsWith("Check-In Time should be less than or equal to", Message(new CheckInAppointmentViewModelValidator(), vm, "CheckinTime"));
        }

        [Fact]
        public void CheckInAsksForAStopCodeAndProviderOnlyWhenTheClinicRequiresThem()
        {
            var vm = new CheckInAppointmentViewModel { Appointment = new Appointment { AppointmentDateTime = DateTime.Today }, CheckinTime = DateTime.Today };
            Assert.Empty(Failed(new CheckInAppointmentViewModelValidator(), vm));

            // These two flags switch on the stop code and provider rules. With both unset, an
            // empty selection passes.
            vm.MultipleClinicCodesUsed = true;
            vm.VisitProviderRequired = true;
            Assert.Equal(new[] { "SelectedClinicStopCode", "SelectedProvider" }, Failed(new CheckInAppointmentViewModelValidator(), vm));
        }

        [Fact]
        public void CheckOutCannotBeBeforeTheCheckIn()
        {
            var checkedIn = DateTime.Today.AddHours(9);
            var vm = new CheckOutAppointmentViewModel
                {
                    Appointment = new Appointment { AppointmentDateTime = DateTime.Today.AddHours(9), CheckedIn = checkedIn },
                    CheckOutTime = checkedIn.AddMinutes(-5)
                };
            // The check-out is five minutes before the check-in recorded on the appointment, and
            // the rule compares against Appointment.CheckedIn.
            Assert.StartsWith("Check-Out Time should be greater than", Message(new CheckOutAppointmentViewModelValidator(), vm, "CheckOutTime"));
        }

        [Fact]
        public void CancellingNeedsAReasonAndRemarksOfThreeCharactersOrMore()
        {
            var vm = new CancelAppointmentViewModel();
            Assert.Equal(new[] { "CancellationReasonId" }, Failed(new CancelAppointmentViewModelValidator(), vm));

            // Even with a reason chosen, a two-character remark fails the three-character minimum.
            vm.CancellationReasonId = "8";
            vm.CancellationRemarks = "no";
            Assert.Equal(new[] { "CancellationRemarks" }, Failed(new CancelAppointmentViewModelValidator(), vm));

            // The bulk cancellation validator applies the same required reason.
            Assert.Equal(new[] { "CancellationReasonId" }, Failed(new BulkCancellationViewModelValidator(), new BulkCancellationViewModel()));
        }

        [Fact]
        public void ReschedulingNeedsAReasonAndOtherInfoWithoutColons()
        {
            // The view model's NewAppointmentOtherInfo is reported under the property name
            // OtherInfo, so that is the name the caller gets back.
            var vm = new ReScheduleAppointmentViewModel { CancellationReasonId = "8", NewAppointmentOtherInfo = "Moved: doctor away" };
            Assert.Equal(new[] { "OtherInfo" }, Failed(new ReScheduleAppointmentViewModelValidator(), vm));
        }

        [Fact]
        public void AppointmentLengthIsAMultipleOfTenOrFifteenUpTo240Minutes()
        {
            // Every required clinic field holds an accepted value, so each length change below is
            // the only thing that fails.
            var vm = new CreateClinicViewModel
                {
                    Name = "PODIATRY", Abbreviation = "POD", SelectedDivision = new MedicalCenterDivision { ID = "500" }, DivisionId = "500", StopCodeId = "1",
                    LengthOfAppointment = 45, DisplayIncrementsPerHourId = "4", MaxOverbooksPerDay = 2, AllowableConsecutiveNoShows = 3, MaxDaysForFutureBooking = 90
                };
            Assert.Empty(Failed(new CreateClinicViewModelValidator(), vm));

            // Twenty-five is a multiple of neither 10 nor 15. The 45 above passed as a multiple of
            // 15.
            vm.LengthOfAppointment = 25;
            Assert.Equal("Length of appointment must be a multiple of 10 or 15", Message(new CreateClinicViewModelValidator(), vm, "LengthOfAppointment"));
            // Three hundred is a multiple of both 10 and 15 but above the 240 cap, so the cap rule
            // supplies the message.
            vm.LengthOfAppointment = 300;
            Assert.Equal("Length of Appointment should be less than or equal to 240", Message(new CreateClinicViewModelValidator(), vm, "LengthOfAppointment"));

            // A length of 20 and zero overbooks and no-shows all pass here; only the start hour of
            // 17 is refused.
            var config = new SchedulingConfigViewModel { LengthOfAppointment = 20, DisplayIncrementsPerHourId = "4", MaxOverbooksPerDay = 0, AllowableConsecutiveNoShows = 0, MaxDaysForFutureBooking = 30, HourClinicDisplayBegins = 17 };
            Assert.Equal(new[] { "HourClinicDisplayBegins" }, Failed(new SchedulingConfigViewModelValidator(), config));
        }

        [Fact]
        public void ClinicReactivationCannotPrecedeItsInactivation()
        {
            // Reactivating one day before the inactivation date fails on ReactivateDate alone.
            var vm = new GeneralConfigViewModel { Name = "PRIMARY CARE", Abbreviation = "PC", DivisionId = "500", StopCodeId = "1", InactivateDate = DateTime.Today, ReactivateDate = DateTime.Today.AddDays(-1) };
            Assert.Equal(new[] { "ReactivateDate" }, Failed(new GeneralConfigViewModelValidator(), vm));
        }

        [Fact]
        public void WaitingListEntryNeedsPatientClinicReasonAndPriority()
        {
            // An empty entry fails on all four required selections, in this order.
            Assert.Equal(new[] { "SelectedPatient", "ResourceId", "ReasonAddedToListId", "PriorityId" },
                         Failed(new AddToWaitingListViewModelValidator(), new AddToWaitingListViewModel()));
        }

        [Fact]
        public void MaintenanceNamesHaveTheirLengths()
        {
            // Two-character names are refused for access types and resource groups. A
            // one-character holiday name is refused even when the date is valid.
            Assert.Equal(new[] { "Name" }, Failed(new AccessTypeMaintenanceItemEditViewModelValidator(), new AccessTypeMaintenanceItemEditViewModel { Name = "AB" }));
            Assert.Equal(new[] { "Name" }, Failed(new ResourceGroupMaintenanceEditViewModelValidator(), new ResourceGroupMaintenanceEditViewModel { Name = "AB" }));
            Assert.Equal(new[] { "HolidayName" }, Failed(new HoidayEditViewModelValidator(), new SchedulingHolidayEditViewModel { HolidayName = "X", HolidayDate = DateTime.Today }));
        }
    }
}
