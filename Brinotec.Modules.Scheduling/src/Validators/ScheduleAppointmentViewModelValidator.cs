/*
 * Validates scheduling a new appointment. Start time and patient must be set, and the optional
 * other info must be 2 to 155 characters long with no semicolons or colons.
 */
namespace Brinotec.Modules.Scheduling.Validators
{
    using System.Diagnostics.CodeAnalysis;

    using FluentValidation;
    using FluentValidation.Results;

    using Brinotec.Common.Models;
    using Brinotec.Modules.Scheduling.Resources;
    using Brinotec.Modules.Scheduling.ViewModels;

    public class ScheduleAppointmentViewModelValidator : AbstractValidator<ScheduleAppointmentViewModel>
    {
        /// <summary>
        /// Suppresses the code-analysis warning about calling overridable methods, such as RuleFor
        /// and Custom, from this constructor.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public ScheduleAppointmentViewModelValidator()
        {
            //Start Time
            RuleFor(vm => vm.StartTime)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Start Time");

            //Patient
            RuleFor(vm => vm.Patient)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Patient");

            // Length is checked only for non-empty text, so null or "" is allowed, but a single
            // character such as "x" fails.
            RuleFor(vm => vm.OtherInfo)
                .Length(2, 155)
                .When(x => !string.IsNullOrEmpty(x.OtherInfo))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Other Info");

            // Adds a failure keyed "OtherInfo" when the text contains a semicolon or colon,
            // independently of the length rule.
            this.Custom(vm => OtherInfoSpecialCharacters(vm.OtherInfo));
        }


        /// <summary>
        /// Returns null when there is no failure, and returns early for null text before Contains
        /// is called on it.
        /// </summary>
        private static ValidationFailure OtherInfoSpecialCharacters(string otherInfo)
        {
            if (otherInfo == null)
                return null;
            if (otherInfo.Contains(";") || otherInfo.Contains(":"))
                return new ValidationFailure("OtherInfo", "Enter Reason for Appointment; can be up to 155 characters long (no semi-colons or colons).");
            return null;
        }
    }

    /// <summary>
    /// Declares no rules, so validating any no-show view model produces no failures.
    /// </summary>
    public class NoShowAppointmentViewModelValidator : AbstractValidator<NoShowAppointmentViewModel>
    {
    }
}
