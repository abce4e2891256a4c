/*
 * Checks the scheduling configuration edit view model with FluentValidation before a clinic is
 * saved.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    using FluentValidation;
    using Brinotec.Modules.Scheduling.Resources;

    /// <summary>
    /// A clinic created from the configuration screen needs its name first.
    /// </summary>
    public class SchedulingConfigurationEditViewModelValidator : AbstractValidator<SchedulingConfigurationEditViewModel>
    {
        public SchedulingConfigurationEditViewModelValidator()
        {
            // The name must be non-empty and 2 to 30 characters long; for example, "A" fails the
            // length check. Both messages call the field "Clinic Name".
            RuleFor(viewModel => viewModel.HospitalLocationName)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .Length(2, 30).WithMessage(ValidationResources.RequiredStringRange)
                .WithName("Clinic Name");
        }
    }
}
