/*
 * Declares FluentValidation rules for editing a local flag maintenance item: a 3 to 30 character
 * name and a type are always required, and a reason for edit is required only when the item is not
 * new.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class PrfLocalFlagMaintenanceItemEditViewModelValidator : AbstractValidator<PrfLocalFlagMaintenanceItemEditViewModel>
    {
        public PrfLocalFlagMaintenanceItemEditViewModelValidator()
        {
            RuleFor(viewModel => viewModel.Name)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .Length(3, 30)
                .WithMessage(ValidationResources.RequiredStringLength)
                .WithName("Name");

            RuleFor(viewModel => viewModel.TypeId)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .WithName("Type");

            RuleFor(viewModel => viewModel.ReasonForEdit)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .When(viewModel => !viewModel.IsNewLocalFlag)
                .WithName("Reason For Edit");
            
        }
    }
}
