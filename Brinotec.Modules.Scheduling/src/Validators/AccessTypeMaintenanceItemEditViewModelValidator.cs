/*
 * Requires the maintenance item's Name to be non-blank and 3 to 30 characters long.
 */
using FluentValidation;
using Brinotec.Common;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.ViewModels;


namespace Brinotec.Modules.Scheduling.Validators
{
    public class AccessTypeMaintenanceItemEditViewModelValidator : AbstractValidator<AccessTypeMaintenanceItemEditViewModel>
    {
        public AccessTypeMaintenanceItemEditViewModelValidator()
        {
            RuleFor(viewModel => viewModel.Name)
                .NotEmpty()
                    .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                    .WithMessage(ValidationResources.RequiredField)
                .Length(3, 30)
                .WithName("Name");
        }
    }
}
