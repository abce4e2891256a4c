/*
 * Applies the same description and type rules as the maintenance-item validator, here to the popup
 * edit view model for eligibility modifiers.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.ViewModels;
using Brinotec.Modules.PatientProfile.Resources;



namespace Brinotec.Modules.PatientProfile.Validators
{
    public class EligibilityModifiersPopupEditViewModelValidator : AbstractValidator<EligibilityModifiersPopupEditViewModel>
    {
        public EligibilityModifiersPopupEditViewModelValidator()
        {
            // RequiredField covers a blank description, and RequiredStringRange covers one shorter
            // than 3 or longer than 80 characters.
            RuleFor(viewModel => viewModel.ModifierDescription)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .Length(3, 80)
                .WithMessage(ValidationResources.RequiredStringRange)
                .WithName("Modifier Description");

            RuleFor(viewModel => viewModel.Type)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Type");
        }
    }
}
