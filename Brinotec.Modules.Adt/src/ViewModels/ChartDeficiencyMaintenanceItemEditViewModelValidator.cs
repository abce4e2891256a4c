/*
 * Checks the fields of the chart deficiency edit view model, which assigns this validator in its
 * constructor and runs it from each property setter.
 */
using FluentValidation;
using Brinotec.Modules.Adt.Resources;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// Class for ChartDeficiencyMaintenanceItemEditViewModelValidator.   
    /// </summary>
    public class ChartDeficiencyMaintenanceItemEditViewModelValidator : AbstractValidator<ChartDeficiencyMaintenanceItemEditViewModel>
    {
         /// <summary>
        /// Initializes a new instance of the <see cref="ChartDeficiencyMaintenanceItemEditViewModelValidator" /> class.
        /// </summary>
        public ChartDeficiencyMaintenanceItemEditViewModelValidator()
        {
            // NotEmpty already rejects null, empty and whitespace with RequiredField, so a name
            // like "ab" passes those checks and fails only Length, with RequiredStringRange.
            RuleFor(viewModel => viewModel.Name).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).
                Length(3, 50).WithMessage(ValidationResources.RequiredStringRange).WithName("Name");

            // A blank or whitespace-only Synonym skips the length check, while "abcdef" (six
            // characters) fails it with StringRange.
            RuleFor(viewModel => viewModel.Synonym).Length(2, 5).When(viewModel => !string.IsNullOrWhiteSpace(viewModel.Synonym))
               .WithName("Synonym").WithMessage(ValidationResources.StringRange);
        }
    }
}
