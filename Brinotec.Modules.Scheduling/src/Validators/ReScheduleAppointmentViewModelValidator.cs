/*
 * Checks a rescheduling view model. A cancellation reason is required, while the cancellation
 * remarks and the new appointment's other info are length-checked only when filled in. The other
 * info also may not contain semicolons or colons.
 */
namespace Brinotec.Modules.Scheduling.Validators
{
    using FluentValidation;

    using Brinotec.Common.Models;
    using Brinotec.Modules.Scheduling.Resources;
    using Brinotec.Modules.Scheduling.ViewModels;

    using FluentValidation.Results;

    public class ReScheduleAppointmentViewModelValidator : AbstractValidator<ReScheduleAppointmentViewModel>
    {
        public ReScheduleAppointmentViewModelValidator()
        {
            RuleFor(viewModel => viewModel.CancellationReasonId).NotEmpty().WithMessage(ValidationResources.RequiredField).
                NotNull().WithMessage(ValidationResources.RequiredField).WithName("Cancellation Reason");

            // Skipped for null or empty remarks, so remarks stay optional. "OK" (2 characters)
            // fails, and 3 and 160 are passed as format arguments to the message.
            RuleFor(vm => vm.CancellationRemarks).
                Length(3, 160).WithMessage(ValidationResources.StringRange, 3, 160).
                When(x => !string.IsNullOrEmpty(x.CancellationRemarks)).WithName("Cancellation Remarks");

            RuleFor(viewModel => viewModel.NewAppointmentOtherInfo).
                Length(2, 155).When(viewModel => !string.IsNullOrEmpty(viewModel.NewAppointmentOtherInfo)).WithMessage(ValidationResources.StringRange).WithName("Other Info");
            // Runs separately from the length rule, so text like "a:b" fails here even though its
            // length passes.
            this.Custom(vm => OtherInfoSpecialCharacters(vm.NewAppointmentOtherInfo));
        }

        /// <summary>
        /// Returns null when there is nothing to report. Null text is checked before Contains is
        /// called, and an empty string passes because it contains neither character.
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
}
