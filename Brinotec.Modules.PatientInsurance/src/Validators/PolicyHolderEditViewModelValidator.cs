/*
 * Checks a policy holder edit form with FluentValidation. The constructor registers rules that
 * always apply: the name and effective date must be present, the name must have a LAST,FIRST
 * shape, and length ranges are checked only on fields that have a value. AddRequiredRules then
 * adds a not-empty rule for each field the site setup marks as required, and sets a matching flag
 * on the view model. Rules build up on this instance, so AddRequiredRules must run before
 * validation for its rules to count.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class PolicyHolderEditViewModelValidator : AbstractValidator<PolicyHolderEditViewModel>
    {
        public PolicyHolderEditViewModelValidator()
        {
            // NotEmpty rejects null, empty and whitespace-only strings, so a blank name fails here
            // before the format rule is considered.
            RuleFor(viewModel => viewModel.PolicyHolderName)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName(@"Policy Holder Name");

            // The name is a last part of letters, spaces, apostrophes or hyphens (1–29), a comma
            // with no space after it, and a first part with no spaces, followed by up to two more
            // space-separated words. For example "O'NEIL,MARY ANN" passes, while "Smith, John"
            // fails because of the space after the comma. The When skips this check for an empty
            // name, so a missing name reports only the required message.
            RuleFor(viewModel => viewModel.PolicyHolderName)
                .Matches(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.PolicyHolderName))
                .WithMessage(ValidationResources.MatchesValidationFormat, @"Policy Holder Name", @"LAST,FIRST");

            // This uses IsNullOrWhiteSpace, so a blank policy number skips the length check; "AB"
            // fails (2 < 3). A policy number stays optional unless AddRequiredRules adds a
            // not-empty rule.
            RuleFor(viewModel => viewModel.PolicyNumber)
                .Length(3, 20)
                .When(viewModel => !string.IsNullOrWhiteSpace(viewModel.PolicyNumber))
                .WithMessage(ValidationResources.StringRange)
                .WithName(@"Policy Number");

            // Besides null, NotEmpty rejects the default value of the property's type, so an unset
            // date fails.
            RuleFor(viewModel => viewModel.EffectiveDate)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName(@"Effective Date");

            // The condition is IsNullOrEmpty, so whitespace is still measured here: two spaces
            // (length 2) fail the 3–30 range.
            RuleFor(viewModel => viewModel.Street)
                .Length(3, 30)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.Street))
                .WithMessage(ValidationResources.StringRange)
                .WithName(@"Street");

            // The 2–15 range applies only to a typed city; whether a city is required is decided
            // in AddRequiredRules.
            RuleFor(viewModel => viewModel.City)
                .Length(2, 15)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.City))
                .WithMessage(ValidationResources.StringRange)
                .WithName(@"City");

            // The length counts every character, including separators: "555-1234" has 8 characters
            // and passes the 4–20 range.
            RuleFor(viewModel => viewModel.HolderPhoneNumber)
                .Length(4, 20)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.HolderPhoneNumber))
                .WithMessage(ValidationResources.StringRange)
                .WithName(@"Phone Number");
        }

        // method to add all runtime rules based on the required fields in the Mandatory Fields Setup. only add required rules for the required fields.

        public void AddRequiredRules(IEnumerable<MandatoryFieldsSite> mandatoryFields, PolicyHolderEditViewModel vm)
        {
            // Each site's RequiredFieldName entries are flattened into one sequence, and only
            // entries flagged Required are kept. If a name appears under more than one site, its
            // case runs again and the same rule is registered a second time.
            foreach (var bmf in mandatoryFields
                .SelectMany(mandatoryField => mandatoryField.RequiredFieldName,
                                (mandatoryField, fieldName) => new { mandatoryField, fieldName })
                .Where(c => c.fieldName.Required)
                .Select(c => c.fieldName))
            {
                // Matching is exact and case-sensitive, so setup names must be spelled exactly as
                // written, including the two spaces in "DATE  OF BIRTH". Names with no case are
                // ignored.
                switch (bmf.RequiredField)
                {
                    case "POLICY NUMBER":
                        // This adds to the constructor's 3–20 length rule, so a filled value must
                        // meet both rules and an empty one now fails.
                        RuleFor(viewModel => viewModel.PolicyNumber)
                                .NotEmpty()
                                .WithMessage(ValidationResources.RequiredField)
                                .WithName(@"Policy Number");
                        // The flag is set on the view model passed in, not on the one later
                        // validated, so the caller must pass the same instance for the two to
                        // agree.
                        vm.IsPolicyNumberRequired = true;
                        break;
                    case "GROUP NAME":
                        // NotEmpty also rejects the default value of the selected item's type, so
                        // a group left unselected fails.
                        RuleFor(viewModel => viewModel.SelectedGroupInsurance)
                            .NotEmpty()
                            .WithMessage(ValidationResources.RequiredField)
                            .NotNull()
                            .WithMessage(ValidationResources.RequiredField)
                            .WithName(@"Group Name");
                        vm.IsGroupNameRequired = true;
                        break;
                    case "HOLDER'S ADDRESS - CITY":
                        // Together with the constructor's 2–15 range, a required city must be
                        // present and within that length.
                        RuleFor(viewModel => viewModel.City)
                                .NotEmpty()
                                .WithMessage(ValidationResources.RequiredField)
                                .NotNull()
                                .WithMessage(ValidationResources.RequiredField)
                                .WithName(@"City");
                        vm.IsCityRequired = true;
                        break;
                    case "HOLDER'S ADDRESS - STATE":
                        // On an id, NotEmpty rejects null or the type's default value, so an id of
                        // 0 fails if the id is an integer.
                        RuleFor(viewModel => viewModel.StateId)
                                .NotEmpty()
                                .WithMessage(ValidationResources.RequiredField)
                                .NotNull()
                                .WithMessage(ValidationResources.RequiredField)
                                .WithName(@"State");
                        vm.IsStateRequired = true;
                        break;
                    case "HOLDER'S ADDRESS - STREET":
                        RuleFor(viewModel => viewModel.Street)
                                .NotEmpty()
                                .WithMessage(ValidationResources.RequiredField)
                                .NotNull()
                                .WithMessage(ValidationResources.RequiredField)
                                .WithName(@"Street");
                        vm.IsStreetRequired = true;
                        break;
                    case "HOLDER'S ADDRESS - ZIP":
                        RuleFor(viewModel => viewModel.Zip)
                                .NotEmpty()
                                .WithMessage(ValidationResources.RequiredField)
                                .NotNull()
                                .WithMessage(ValidationResources.RequiredField)
                                .WithName(@"Zip");
                        vm.IsZipRequired = true;
                        break;
                    case "HOLDER'S TELEPHONE NUMBER":
                        RuleFor(viewModel => viewModel.HolderPhoneNumber)
                                .NotEmpty()
                                .WithMessage(ValidationResources.RequiredField)
                                .NotNull()
                                .WithMessage(ValidationResources.RequiredField)
                                .WithName(@"Phone Number");
                        vm.IsPhoneRequired = true;
                        break;
                    case "HOLDER'S EMPLOYMENT STATUS":
                        // As with the state id, a default or null employment status id counts as
                        // not chosen.
                        RuleFor(viewModel => viewModel.EmploymentStatusId)
                                .NotEmpty()
                                .WithMessage(ValidationResources.RequiredField)
                                .NotNull()
                                .WithMessage(ValidationResources.RequiredField)
                                .WithName(@"Employment Status");
                        vm.IsEmploymentStatusRequired = true;
                        break;
                    case "DATE  OF BIRTH":
                        // A default or null date of birth fails; the date's value itself is not
                        // range-checked anywhere in this class.
                        RuleFor(viewModel => viewModel.DateOfBirth)
                                .NotEmpty()
                                .WithMessage(ValidationResources.RequiredField)
                                .NotNull()
                                .WithMessage(ValidationResources.RequiredField)
                                .WithName(@"Date of Birth");
                        vm.IsDateOfBirthRequired = true;
                        break;

                }
            }
        }
        
    }
}
