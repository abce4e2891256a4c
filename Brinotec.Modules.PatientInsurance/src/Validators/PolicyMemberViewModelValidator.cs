/*
 * Validates a policy member view model with FluentValidation. The constructor registers
 * per-property format, required, date and length rules, plus one whole-model check that the
 * eligibility start date does not fall after the end date. Each rule guarded by When runs only
 * when its predicate holds, so a blank optional field passes.
 */
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class PolicyMemberViewModelValidator : AbstractValidator<PolicyMemberViewModel>
    {
        public PolicyMemberViewModelValidator()
        {
            // Accepts LAST,FIRST with no space after the comma, optionally followed by one or two
            // space-separated letter-only words. For example, "SMITH,JOHN A" matches and "SMITH,
            // JOHN" does not.
            RuleFor(viewModel => viewModel.PrimaryCareProvider)
                .Matches(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$").When(viewModel => !string.IsNullOrEmpty(viewModel.PrimaryCareProvider)).WithMessage(ValidationResources.MatchesValidationFormat, "Primary Care Provider", "LAST,FIRST").WithName("Primary Care Provider");
            RuleFor(viewModel => viewModel.RelationshipToInsuredId).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Relationship To Insurer");
            // The invariant culture makes the text read as month/day/year. GreaterThan is strict,
            // so 12/31/1870 itself fails.
            RuleFor(model => model.EligibilityStartDate).NotNull().WithMessage(ValidationResources.RequiredField).GreaterThan(System.DateTime.Parse("12/31/1870", System.Globalization.CultureInfo.InvariantCulture)).WithMessage(ValidationResources.ValueLaterThan, "Eligibility Start Date", "12/31/1870").WithName("Eligibility Start Date");
            // An empty or null code skips the check. A non-empty code must be 2 to 10 characters
            // long.
            RuleFor(viewModel => viewModel.PersonCode).Length(2, 10).When(viewModel => !string.IsNullOrEmpty(viewModel.PersonCode)).WithMessage(ValidationResources.StringRange).WithName("Person Code");
            // The insured name is required only when ID is null or empty.
            RuleFor(viewModel => viewModel.Member).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Insured Name").When(viewModel => string.IsNullOrEmpty(viewModel.ID));
            this.Custom(EligibilityEndDateAfterStart);
        }

        private static ValidationFailure EligibilityEndDateAfterStart(PolicyMemberViewModel viewModel)
        {
            // The comparison is strict, so equal dates pass. For example, a start of 5/1 and an
            // end of 4/1 fails, and the failure is reported against EligibilityEndDate.
            if (viewModel != null && viewModel.EligibilityEndDate != null && viewModel.EligibilityStartDate > viewModel.EligibilityEndDate)
            {
                return new ValidationFailure("EligibilityEndDate", string.Format(ValidationResources.ValueLaterThan, "Eligibility Start Date", "Eligibility End Date"));
            }
            return null;
        }
    }
}
