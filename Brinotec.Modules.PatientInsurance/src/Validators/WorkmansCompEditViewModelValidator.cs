/*
 * Sets FluentValidation rules for the workman's comp edit view model. The constructor registers
 * all rules, and the validator runs them when it validates a model. DateOfInjury is the only
 * required field. Each text field is checked only when it is non-empty, so a null or empty value
 * always passes. The attorney field also has to match a name pattern.
 */
using FluentValidation;
using Brinotec.Client.Infrastructure;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class WorkmansCompEditViewModelValidator : AbstractValidator<WorkmansCompEditViewModel>
    {
        public WorkmansCompEditViewModelValidator()
        {
            // A null date fails with the required-field message. No other rule forces a value.
            RuleFor(viewModel => viewModel.DateOfInjury).NotNull()
                .WithName("Date of Injury")
                .WithMessage(ValidationResources.RequiredField);

            // Length is counted in characters and both bounds are inclusive. For example, "ab"
            // fails, "abc" passes and "" skips the check.
            RuleFor(viewModel => viewModel.DescOfInjury).Length(3, 45).When(viewModel => !string.IsNullOrEmpty(viewModel.DescOfInjury))
                .WithName("Desc of Injury")
                .WithMessage(ValidationResources.StringRange);
            // Notes has no WithName, so the message uses the display name that FluentValidation
            // builds from the property name.
            RuleFor(viewModel => viewModel.Notes).Length(3, 45).When(viewModel => !string.IsNullOrEmpty(viewModel.Notes))
                .WithMessage(ValidationResources.StringRange);
            // Because of the guard, any non-empty value of up to 30 characters passes.
            RuleFor(viewModel => viewModel.ContactInfo).Length(1, 30).When(viewModel => !string.IsNullOrEmpty(viewModel.ContactInfo))
                .WithName("Contact Info")
                .WithMessage(ValidationResources.StringRange);            
            RuleFor(viewModel => viewModel.TypeOfAccident).Length(3, 45).When(viewModel => !string.IsNullOrEmpty(viewModel.TypeOfAccident))
                .WithName("Type of Accident")
                .WithMessage(ValidationResources.StringRange);
            // A claim number must be 3 to 15 characters when present. For example, "AB" fails.
            RuleFor(viewModel => viewModel.ClaimNumber).Length(3, 15).When(viewModel => !string.IsNullOrEmpty(viewModel.ClaimNumber))
                .WithName("Claim Number")
                .WithMessage(ValidationResources.StringRange);

            // Both the length and the pattern checks run only for non-empty values. The pattern
            // requires LAST,FIRST and allows one or two more letter-only words separated by
            // whitespace. For example, "SMITH,JOHN A" matches, while "SMITH JOHN" fails because it
            // has no comma.
            RuleFor(viewModel => viewModel.PatientsAttorney).Length(3, 30).When(viewModel => !string.IsNullOrEmpty(viewModel.PatientsAttorney))
                .WithMessage(ValidationResources.StringRange)
                .Matches("^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}\\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$").When(viewModel => !string.IsNullOrEmpty(viewModel.PatientsAttorney))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Patient's Attorney", "LAST,FIRST")
                .WithName("Patient's Attorney");
        }
    }
}
