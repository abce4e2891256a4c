/*
 * Checks the NPP edit form: a received date is required when the patient received it, and a reason
 * of 3 to 80 characters is required unless the acknowledgement is signed.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class NppEditViewModelValidator : AbstractValidator<NppEditViewModel>
    {
        public NppEditViewModelValidator()
        {
            // Both labels fill the placeholders of the shared two-field message.
            RuleFor(viewModel => viewModel.ReceivedDate)
                .NotEmpty()
                .When(viewModel => viewModel.ReceivedByPatient)
                .WithMessage(ValidationResources.DoubleRequiredField, "Received Date", "Received by Patient");

            RuleFor(viewModel => viewModel.Reason)
                .Length(3, 80)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.Reason))
                .WithName("Reason")
                .WithMessage(ValidationResources.StringRange);

            // The first When guards only NotEmpty, and CurrentValidator limits the second When to
            // Length, so a signed form with no reason passes while "ab" fails.
            RuleFor(viewModel => viewModel.Reason)
                .NotEmpty()
                .When(viewModel => !viewModel.AcknowledgementSigned)
                .WithMessage(ValidationResources.PatientNppEditReasonRequired)
                .Length(3, 80)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.Reason), ApplyConditionTo.CurrentValidator)
                .WithName("Reason")
                .WithMessage(ValidationResources.StringRange);
        }
    }
}
