/*
 * Requires a cancellation reason to be selected before a bulk cancellation passes validation.
 */
using FluentValidation;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.ViewModels;

namespace Brinotec.Modules.Scheduling.Validators
{
    public class BulkCancellationViewModelValidator : AbstractValidator<BulkCancellationViewModel>
    {
        public BulkCancellationViewModelValidator()
        {
            // NotEmpty also fails on the type's default value, so a numeric id left at 0 is
            // rejected like a null one.
            RuleFor(viewModel => viewModel.CancellationReasonId)
                .NotEmpty()
                    .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                    .WithMessage(ValidationResources.RequiredField)
                .WithName("Cancellation Reason");
        }
    }
}
