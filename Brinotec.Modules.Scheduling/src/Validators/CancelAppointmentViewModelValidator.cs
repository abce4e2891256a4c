/*
 * Rejects a cancellation unless a reason is chosen, and limits any remarks to 3 to 160 characters.
 */
using FluentValidation;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.ViewModels;


namespace Brinotec.Modules.Scheduling.Validators
{
    public class CancelAppointmentViewModelValidator : AbstractValidator<CancelAppointmentViewModel>
    {
        public CancelAppointmentViewModelValidator()
        {
			RuleFor(viewModel => viewModel.CancellationReasonId).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Cancellation Reason");
            // Null or empty remarks skip the length rule through the When guard. The two extra
            // arguments fill the range placeholders in the message.
            RuleFor(vm => vm.CancellationRemarks).Length(3, 160).When(x => !string.IsNullOrEmpty(x.CancellationRemarks)).WithMessage(ValidationResources.StringRange, 3, 160).WithName("Cancellation Remarks");
        }
    }
}
