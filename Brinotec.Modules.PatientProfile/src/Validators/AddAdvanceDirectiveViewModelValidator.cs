/*
 * Declares the FluentValidation rules for adding an advance directive: the entry date is always
 * required, the type is required only when Directive is true, and a reason, if given, must fall
 * within a length range.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.ViewModels;
using Brinotec.Modules.PatientProfile.Resources;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class AddAdvanceDirectiveViewModelValidator : AbstractValidator<AddAdvanceDirectiveViewModel>
    {
        public AddAdvanceDirectiveViewModelValidator()
        {
            RuleFor(viewModel => viewModel.DateOfEntry)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Date of Entry");

            // Because the condition reads Directive as a bool, an empty type passes whenever
            // Directive is false.
            RuleFor(viewModel => viewModel.TypeId)
                .NotEmpty()
                .When(viewModel => viewModel.Directive)
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Type");

            // A null or empty reason skips the check, and the bounds are inclusive, so 3 and 30
            // characters both pass.
            RuleFor(viewModel => viewModel.Reason)
                .Length(3, 30)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.Reason))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Reason");
        }
    }
}
