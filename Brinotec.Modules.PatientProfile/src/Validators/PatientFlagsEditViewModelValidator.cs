/*
 * Checks the patient flag form with FluentValidation rules that each report the RequiredField
 * message. IsNationalFlag decides which flag field is needed: a local flag needs SelectedFlag and
 * a national one needs NationalFlagId, so exactly one of the pair is checked. Review date,
 * approver and narrative are always required, and history comments are required only when
 * IsNewAssignment is false.
 */
using FluentValidation;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class PatientFlagsEditViewModelValidator : AbstractValidator<PatientFlagsEditViewModel>
    {
        public PatientFlagsEditViewModelValidator()
        {
            // Each When applies to every validator before it in the chain, so both checks are
            // skipped for national flags, and WithName sets the label used in the messages.
            RuleFor(viewModel => viewModel.SelectedFlag)
                .NotEmpty()
                .When(viewModel => !viewModel.IsNationalFlag)
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .When(viewModel => !viewModel.IsNationalFlag)
                .WithName("Flag Name")
                .WithMessage(ValidationResources.RequiredField);

            RuleFor(viewModel => viewModel.NationalFlagId)
                .NotEmpty()
                .When(viewModel => viewModel.IsNationalFlag)
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .When(viewModel => viewModel.IsNationalFlag)
                .WithName("Flag Name")
                .WithMessage(ValidationResources.RequiredField);

            // WithMessage attaches to the validator just before it, so each check reports the same
            // RequiredField text under the label Review Date.
            RuleFor(viewModel => viewModel.ReviewDate)
              .NotNull()
              .WithMessage(ValidationResources.RequiredField)
              .NotEmpty()
              .WithName("Review Date")
              .WithMessage(ValidationResources.RequiredField);

            RuleFor(viewModel => viewModel.SelectedPerson)
              .NotNull()
              .WithMessage(ValidationResources.RequiredField)
              .NotEmpty()
              .WithName("Approved By")
              .WithMessage(ValidationResources.RequiredField);

            RuleFor(viewModel => viewModel.AssignmentNarrative)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithName("Assignment Narrative")
                .WithMessage(ValidationResources.RequiredField);

            // Skipped when IsNewAssignment is true, and errors appear under the label Reason.
            RuleFor(viewModel => viewModel.HistoryComments)
                .NotEmpty()
                .When(viewModel => !viewModel.IsNewAssignment)
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .When(viewModel => !viewModel.IsNewAssignment)
                .WithName("Reason")
                .WithMessage(ValidationResources.RequiredField);
        }
    }
}
