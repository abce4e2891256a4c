/*
 * Requires the coverage type, policy number and policy holder of a resource sequence item view
 * model to hold non-blank text, tagging each failure with the custom state "*".
 */
using System.ComponentModel.Composition;
using FluentValidation;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    public class ResourceSequenceItemViewModelValidator : AbstractValidator<ResourceSequenceItemViewModel>
    {
        public ResourceSequenceItemViewModelValidator()
        {
			// Null, empty and whitespace-only text all fail.
			RuleFor(viewModel => viewModel.CoverageType).Must((viewModel, value) => !string.IsNullOrWhiteSpace(viewModel.CoverageType)).WithState(o => "*");
			RuleFor(viewModel => viewModel.PolicyNumber).Must((viewModel, value) => !string.IsNullOrWhiteSpace(viewModel.PolicyNumber)).WithState(o => "*");
			RuleFor(viewModel => viewModel.PolicyHolder).Must((viewModel, value) => !string.IsNullOrWhiteSpace(viewModel.PolicyHolder)).WithState(o => "*");
        }
    }
}
