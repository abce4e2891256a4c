/*
 * Applies the same Name rules to the popup access type editor: non-blank and 3 to 30 characters.
 */
using FluentValidation;
using Brinotec.Common;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.ViewModels;


namespace Brinotec.Modules.Scheduling.Validators
{
    public class AccessTypePopupEditViewModelValidator : AbstractValidator<AccessTypePopupEditViewModel>
    {
        public AccessTypePopupEditViewModelValidator()
        {
            // NotEmpty also rejects whitespace-only names such as "   ", which NotNull alone would
            // let through.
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
