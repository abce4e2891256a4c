/*
 * Validates the letter edit view model by requiring its Name to be present and between 3 and 30
 * characters long.
 */
namespace Brinotec.Modules.Scheduling.Validators
{
    using FluentValidation;
    using Brinotec.Modules.Scheduling.Resources;
    using Brinotec.Modules.Scheduling.ViewModels;

    public class LetterEditViewModelValidator : AbstractValidator<LetterEditViewModel>
    {
        public LetterEditViewModelValidator()
        {
            // Null, empty or whitespace-only names fail with the required-field message, while a
            // two-character name such as "AB" fails the Length rule instead.
            RuleFor(viewModel => viewModel.Name).NotEmpty().WithMessage(ValidationResources.RequiredField).
                NotNull().WithMessage(ValidationResources.RequiredField).
                Length(3, 30).WithMessage(ValidationResources.RequiredStringLength);
        }

    }
}
