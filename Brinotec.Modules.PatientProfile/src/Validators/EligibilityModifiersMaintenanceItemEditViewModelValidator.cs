/*
 * Requires a modifier description of 3 to 80 characters and a non-empty type when an eligibility
 * modifier maintenance item is edited.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.ViewModels;
using Brinotec.Modules.PatientProfile.Resources;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class EligibilityModifiersMaintenanceItemEditViewModelValidator : AbstractValidator<EligibilityModifiersMaintenanceItemEditViewModel>
    {
        public EligibilityModifiersMaintenanceItemEditViewModelValidator()
        {
            // Each WithMessage follows its own validator, so a blank description gets
            // RequiredField and one outside the inclusive 3 to 80 character bounds gets
            // RequiredStringRange.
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
