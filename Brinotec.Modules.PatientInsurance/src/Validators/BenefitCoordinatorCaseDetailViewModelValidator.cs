/*
 * Validates the benefit coordinator case detail screen with FluentValidation. A patient is
 * required only when a case is being added. The case worker and case reason are checked only when
 * they are filled in, and the assigned date is always required.
 */
using FluentValidation;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class BenefitCoordinatorCaseDetailViewModelValidator : AbstractValidator<BenefitCoordinatorCaseDetailViewModel>
    {
        public BenefitCoordinatorCaseDetailViewModelValidator()
        {
            // The When condition limits this check to adding a case, so an empty patient passes
            // when an existing case is edited.
            RuleFor(viewModel => viewModel.SelectedPatient)
                .NotEmpty()
                .When(viewModel => viewModel.IsAddCase)
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Selected Patient");

            // Accepts "LAST,FIRST" with up to two more space-separated letter-only words. For
            // example, "O'NEIL,MARY ANN" passes, but "SMITH, JOHN" fails because no space is
            // allowed after the comma.
            RuleFor(viewModel => viewModel.CaseWorker)
                .Matches(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.CaseWorker))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Case Worker","LAST,FIRST")
                .WithName("Case Worker");

            // Null or empty reasons are skipped. A filled reason must be 3 to 45 characters,
            // inclusive.
            RuleFor(viewModel => viewModel.CaseReason)
                .Length(3, 45)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.CaseReason))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Case Reason");

            RuleFor(viewModel => viewModel.DateAssigned)
                .NotEmpty()
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Date Assigned");
        }
    }
}
