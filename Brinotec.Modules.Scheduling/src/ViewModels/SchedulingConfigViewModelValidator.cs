/*
 * Defines the rules for the scheduling configuration view model: required checks and inclusive
 * numeric ranges for each setting. A separate custom rule requires the appointment length to be a
 * multiple of 10 or 15. FluentValidation evaluates every rule when the view model is validated,
 * and WithName supplies the labels shown in messages.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    using FluentValidation;
    using Brinotec.Modules.Scheduling.Resources;

    public class SchedulingConfigViewModelValidator : AbstractValidator<SchedulingConfigViewModel>
    {
        public SchedulingConfigViewModelValidator()
        {
            // The range is 10 to 240 inclusive: 5 fails the first Must and 250 fails the second.
            RuleFor(viewModel => viewModel.LengthOfAppointment)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .Must((viewModel, value) => value >= 10).WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "Length of Appointment", "10")
                .Must((viewModel, value) => value <= 240).WithMessage(ValidationResources.ValueLessThanOrEqualTo, "Length of Appointment", "240")
                .WithName("Length of Appointment");

            // This runs apart from the rule chain above, so a length can fail both the range and
            // the multiple check.
            this.Custom(vm => IsLenghtOfAppointmentAMultiple(vm.LengthOfAppointment));

            RuleFor(viewModel => viewModel.DisplayIncrementsPerHourId)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .WithName("Display Increments Per Hour");

            RuleFor(viewModel => viewModel.MaxOverbooksPerDay)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .Must((viewModel, value) => value >= 0).WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "Max Overbooks Per Day", "0")
                .WithName("Max Overbooks Per Day");

            RuleFor(viewModel => viewModel.AllowableConsecutiveNoShows)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .Must((viewModel, value) => value >= 0).WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "Allowable Consecutive No-Shows", "0")
                .Must((viewModel, value) => value <= 999).WithMessage(ValidationResources.ValueLessThanOrEqualTo, "Allowable Consecutive No-Shows", "999")
                .WithName("Allowable Consecutive No-Shows");

            // This setting has no required check, only the 0 to 999 range.
            RuleFor(viewModel => viewModel.WaitingPeriodForNoShows)
                .Must((viewModel, value) => value >= 0).WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "No-Show Waiting Period", "0")
                .Must((viewModel, value) => value <= 999).WithMessage(ValidationResources.ValueLessThanOrEqualTo, "No-Show Waiting Period", "999")
                .WithName("No-Show Waiting Period");

            // The lower bound here is 1, not 0, so at least one day of future booking is needed.
            RuleFor(viewModel => viewModel.MaxDaysForFutureBooking)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .Must((viewModel, value) => value >= 1).WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "Max Days For Future Booking", "1")
                .Must((viewModel, value) => value <= 999).WithMessage(ValidationResources.ValueLessThanOrEqualTo, "Max Days For Future Booking", "999")
                .WithName("Max Days For Future Booking");

            // InclusiveBetween accepts 0 and 16 themselves, for example 16 passes and 17 fails.
            RuleFor(viewModel => viewModel.HourClinicDisplayBegins)
                .InclusiveBetween(0, 16).WithMessage(ValidationResources.ValueInclusiveBetween, "Hour Clinic Display Begins", "0", "16")
                .WithName("Hour Clinic Display Begins");
        }

        /// <summary>
        /// Returns null for no failure. For 30 or 45 it returns null, for 25 (remainder 5 by 10 and
        /// 10 by 15) it returns a failure, and a null length returns null.
        /// </summary>
        private static FluentValidation.Results.ValidationFailure IsLenghtOfAppointmentAMultiple(int? lengthOfAppointment)
        {
            if (lengthOfAppointment.HasValue &&
                lengthOfAppointment.Value % 10 != 0 &&
                lengthOfAppointment.Value % 15 != 0)
            {
                return new FluentValidation.Results.ValidationFailure("LengthOfAppointment", "Length of appointment must be a multiple of 10 or 15");
            }

            return null;
        }
    }
}
