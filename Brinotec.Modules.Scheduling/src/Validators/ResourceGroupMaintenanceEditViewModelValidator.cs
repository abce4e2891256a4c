/*
 * Validates the resource group edit view model so that its Name is present and between 3 and 30
 * characters long.
 */
namespace Brinotec.Modules.Scheduling.Validators
{
    using FluentValidation;

    using Brinotec.Modules.Scheduling.Resources;
    using Brinotec.Modules.Scheduling.ViewModels;

    public class ResourceGroupMaintenanceEditViewModelValidator : AbstractValidator<ResourceGroupMaintenanceEditViewModel>
    {
        public ResourceGroupMaintenanceEditViewModelValidator()
        {
            // Length failures use the RequiredStringRange message, and WithName sets "Name" as the
            // display name shown in this rule's messages.
            RuleFor(viewModel => viewModel.Name).NotEmpty().WithMessage(ValidationResources.RequiredField).
                NotNull().WithMessage(ValidationResources.RequiredField).
                Length(3, 30).WithMessage(ValidationResources.RequiredStringRange).WithName("Name");
        }

    }
}
