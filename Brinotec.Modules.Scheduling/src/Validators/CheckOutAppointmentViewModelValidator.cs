/*
 * Checks a check-out form: a time is required, and optional free text must be 2 to 155 characters
 * without semicolons or colons. A custom check ties the check-out time to the appointment. It must
 * fall on the scheduled calendar date, be no earlier than the recorded check-in, and be no later
 * than one minute past now. That check is skipped entirely when there is no appointment or no
 * check-in time, so then any check-out time passes it.
 */
using System;
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.ViewModels;


namespace Brinotec.Modules.Scheduling.Validators
{
    public class CheckOutAppointmentViewModelValidator : AbstractValidator<CheckOutAppointmentViewModel>
    {
        public CheckOutAppointmentViewModelValidator()
        {
            RuleFor(model => model.CheckOutTime).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Check-Out Time");
            RuleFor(model => model.OtherInfo).Length(2, 155).When(viewModel => !string.IsNullOrEmpty(viewModel.OtherInfo)).WithMessage(ValidationResources.StringRange).WithName("Other Info");

            // For example, with a check-in at 10:00 on the scheduled day, 09:50 fails as earlier
            // than check-in and 10:00 passes because equality is allowed. A time more than a
            // minute ahead of the clock fails.
            this.Custom(vm => DateMinMax(vm.CheckOutTime, vm, "CheckOutTime", "Check-Out Time"));
            this.Custom(vm => OtherInfoSpecialCharacters(vm.OtherInfo));
        }

        private static ValidationFailure OtherInfoSpecialCharacters(string otherInfo)
        {
            if (otherInfo == null)
                return null;

            if (otherInfo.Contains(";") || otherInfo.Contains(":"))
                return new ValidationFailure("OtherInfo", "Enter Reason for Appointment; can be up to 155 characters long (no semi-colons or colons).");

            return null;
        }

        /// <summary>
        /// Validates a date against the scheduled appointment date, the check-in time and the current time
        /// </summary>
        private static ValidationFailure DateMinMax(DateTime date, CheckOutAppointmentViewModel viewModel, string propertyName, string displayName = null)
        {
            // The checks below run in order and return at the first failure, so a wrong date is
            // reported even if the time is also before check-in.
            if (viewModel.Appointment == null)
                return null;

            // Nothing to check without a check-in
            if (viewModel.Appointment.CheckedIn == null)
                return null;

            // Must be the same day as the scheduled appointment date
            if (date.Date != viewModel.Appointment.AppointmentDateTime.Date)
            {
                return new ValidationFailure(propertyName,
                              string.Format(ValidationResources.ValueSameAsScheduledDate, "Check-Out Date", viewModel.Appointment.AppointmentDateTime.Date.ToString("d")));
            }

            // Must not be before the check-in
            if (date < viewModel.Appointment.CheckedIn)
                return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueGreaterThan, displayName ?? propertyName, viewModel.Appointment.CheckedIn.Value.ToString("g")));

            // Can't be in the future
            if (date > DateTime.Now.AddMinutes(1))
                return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueLessThanOrEqualTo, displayName ?? propertyName, DateTime.Now.ToString("g")));

            return null;
        }
    }
}
