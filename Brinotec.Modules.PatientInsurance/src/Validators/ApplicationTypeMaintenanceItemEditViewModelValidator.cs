/*
 * Requires an application type name of 3 to 30 characters for an application type maintenance
 * item, with messages from ValidationResources.
 */
using FluentValidation;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class ApplicationTypeMaintenanceItemEditViewModelValidator : AbstractValidator<ApplicationTypeMaintenanceItemEditViewModel>
    {
        /// <summary>
        /// An empty string fails both NotEmpty and Length, while null fails only NotNull and
        /// NotEmpty, because Length skips null.
        /// </summary>
        public ApplicationTypeMaintenanceItemEditViewModelValidator()
        {
            // Application Type
            RuleFor(viewModel => viewModel.ApplicationType).NotNull().WithMessage(ValidationResources.RequiredField).
                            NotEmpty().WithMessage(ValidationResources.RequiredField).
                            Length(3, 30).WithMessage(ValidationResources.RequiredStringRange).WithName("Application Type");
        }
    }
}
