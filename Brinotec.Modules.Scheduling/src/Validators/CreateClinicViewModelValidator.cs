/*
 * Declares FluentValidation rules that check a CreateClinicViewModel before a clinic is created.
 * Each rule is set up once in the constructor, and every failure reads its text from
 * ValidationResources, with placeholders filled by the field label and limit passed in. Length of
 * appointment gets a range rule and a separate custom rule. The custom rule turns a failing value
 * into a ValidationFailure and a passing one into null.
 */
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.ViewModels;

namespace Brinotec.Modules.Scheduling.Validators
{
    public class CreateClinicViewModelValidator : AbstractValidator<CreateClinicViewModel>
    {
        public CreateClinicViewModelValidator()
        {
            // Length(2, 30) counts both ends, so names of 2 to 30 characters pass. With no
            // WithName, the error shows the default name for the property.
            RuleFor(viewModel => viewModel.Name).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).Length(2, 30).WithMessage(ValidationResources.RequiredStringRange);
            // SelectedDivision and DivisionId both use the label "Division", so their errors show
            // under one name on the form.
            RuleFor(viewModel => viewModel.SelectedDivision).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Division");
            RuleFor(viewModel => viewModel.DivisionId).NotNull().WithMessage(ValidationResources.RequiredField).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Division");
            RuleFor(viewModel => viewModel.StopCodeId).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Clinic Code");
            RuleFor(viewModel => viewModel.Abbreviation).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).Length(1, 7).WithMessage(ValidationResources.RequiredStringRange).WithName("Abbreviation");
            // The two Must checks together allow 10 to 240, both ends included. The two strings
            // after each message fill its placeholders with the field label and the limit.
            RuleFor(viewModel => viewModel.LengthOfAppointment).NotNull().WithMessage(ValidationResources.RequiredField).NotEmpty().WithMessage(ValidationResources.RequiredField).Must((viewModel, value) => value >= 10).WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "Length of Appointment", "10").Must((viewModel, value) => value <= 240).WithMessage(ValidationResources.ValueLessThanOrEqualTo, "Length of Appointment", "240").WithName("Length of Appointment");
            // Runs apart from the rule above. Its failure is keyed to "LengthOfAppointment", so it
            // is listed with that property's other errors.
            this.Custom(vm => IsLenghtOfAppointmentAMultiple(vm.LengthOfAppointment));

            RuleFor(viewModel => viewModel.DisplayIncrementsPerHourId).NotNull().WithMessage(ValidationResources.RequiredField).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Display Increments Per Hour");
            RuleFor(viewModel => viewModel.MaxOverbooksPerDay).NotNull().WithMessage(ValidationResources.RequiredField).NotEmpty().WithMessage(ValidationResources.RequiredField).Must((viewModel, value) => value >= 0).WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "Max Overbooks Per Day", "0").WithName("Max Overbooks Per Day");
            // Both Must checks allow 0 to 999, both ends included.
            RuleFor(viewModel => viewModel.AllowableConsecutiveNoShows).NotNull().WithMessage(ValidationResources.RequiredField).NotEmpty().WithMessage(ValidationResources.RequiredField).Must((viewModel, value) => value >= 0).WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "Allowable Consecutive No-Shows", "0").Must((viewModel, value) => value <= 999).WithMessage(ValidationResources.ValueLessThanOrEqualTo, "Allowable Consecutive No-Shows", "999").WithName("Allowable Consecutive No-Shows");
            RuleFor(viewModel => viewModel.MaxDaysForFutureBooking).NotNull().WithMessage(ValidationResources.RequiredField).NotEmpty().WithMessage(ValidationResources.RequiredField).Must((viewModel, value) => value >= 1).WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "Max Days For Future Booking", "1").Must((viewModel, value) => value <= 999).WithMessage(ValidationResources.ValueLessThanOrEqualTo, "Max Days For Future Booking", "999").WithName("Max Days For Future Booking");
        }

        /// <summary>
        /// Returns null for a value that passes and a failure for one that doesn't. A null length
        /// passes here and is left to the required-field checks.
        /// </summary>
        private static ValidationFailure IsLenghtOfAppointmentAMultiple(int? lengthOfAppointment)
        {
            // Fails only when the value divides by neither 10 nor 15. For example, 25 fails (25 %
            // 10 = 5, 25 % 15 = 10), while 30 and 45 pass.
            if (lengthOfAppointment.HasValue && lengthOfAppointment.Value % 10 != 0 && lengthOfAppointment.Value % 15 != 0)
            {
                return new ValidationFailure("LengthOfAppointment", "Length of appointment must be a multiple of 10 or 15");
            }

            return null;
        }
    }
}
