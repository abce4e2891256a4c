/*
 * Validates the optional family fields of a patient profile edit form with FluentValidation, where
 * each rule applies only when its field is filled in, so null or empty values always pass. Father
 * and mother fields share the same checks. Household count and income are checked only while
 * DisplayHouseHold is true.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class FamilyEditViewModelValidator : AbstractValidator<FamilyEditViewModel>
    {
        public FamilyEditViewModelValidator()
        {
            // The pattern needs a part made of letters, spaces, apostrophes or hyphens, then a
            // comma, then a part with no spaces, then up to two more letter-only words, each after
            // one whitespace. For example, "SMITH,JOHN" matches, while "SMITH, JOHN" fails because
            // a space cannot follow the comma. Each When applies to every validator before it in
            // the chain, and each WithMessage sets the text for the validator just before it. The
            // separate Length check keeps the total to 3–35 characters, which is shorter than the
            // pattern alone allows. WithName sets the label for the whole rule.
            RuleFor(viewModel => viewModel.FathersName)
                .Matches(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|" +
                         "[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}|" +
                         "[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.FathersName))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Fathers Name", "'LAST,FIRST'")
                .Length(3, 35)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.FathersName))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Fathers Name");

            // A filled-in city must be 3 to 15 characters long. For example, "LA" fails and
            // "Boston" passes.
            RuleFor(viewModel => viewModel.FathersBirthCity)
                .Length(3, 15)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.FathersBirthCity))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Fathers Birth City");

            // Phone values are checked only for a length of 4 to 20 characters, with no format
            // check.
            RuleFor(viewModel => viewModel.FathersCellPhone)
                .Length(4, 20)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.FathersCellPhone))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Fathers Cell Phone");

            RuleFor(viewModel => viewModel.FathersPhone)
                .Length(4, 20)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.FathersPhone))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Fathers Phone");

            // A value such as "a@b" can pass the email check, yet it still fails the 3–30 length
            // check if it is longer than 30 characters. Both checks run, so one value can produce
            // two messages.
            RuleFor(viewModel => viewModel.FathersEmailAddress)
                .EmailAddress()
                .When(viewModel => !string.IsNullOrEmpty(viewModel.FathersEmailAddress))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Fathers Email Address", "'EMAIL@PROVIDER.COM'")
                .Length(3, 30)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.FathersEmailAddress))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Fathers Email");

            // Uses the same name pattern and length limits as the father's name, so a change to
            // one should be made to both.
            RuleFor(viewModel => viewModel.MothersMaidenName)
                .Matches(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|" +
                         "[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}|" +
                         "[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MothersMaidenName))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Mothers Maiden Name", "'LAST,FIRST'")
                .Length(3, 35)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MothersMaidenName))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Mothers Maiden Name");

            RuleFor(viewModel => viewModel.MothersBirthCity)
                .Length(3, 15)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MothersBirthCity))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Mothers Birth City");

            RuleFor(viewModel => viewModel.MothersCellPhone)
                .Length(4, 20)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MothersCellPhone))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Mothers Cell Phone");

            RuleFor(viewModel => viewModel.MothersPhone)
                .Length(4, 20)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MothersPhone))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Mothers Phone");

            RuleFor(viewModel => viewModel.MothersEmailAddress)
                .EmailAddress()
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MothersEmailAddress))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Mother's Email Address", "'EMAIL@PROVIDER.COM'")
                .Length(3, 30)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MothersEmailAddress))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Mothers Email Address");

            // Together with the next rule, this limits the count to 0 through 99. Neither check
            // runs when the household section is hidden or the count is null.
            RuleFor(viewModel => viewModel.NumberInHouseHold)
                .Must(x => x < 100)
                .When(viewModel => viewModel.DisplayHouseHold && viewModel.NumberInHouseHold.HasValue)
                .WithMessage(ValidationResources.ValueLessThan, "Number In Household", "100")
                .WithName("Number In Household");

            // Kept as a separate rule, so a negative count gives only this message and not the one
            // for 100 or more.
            RuleFor(viewModel => viewModel.NumberInHouseHold)
                .Must(x => x >= 0)
                .When(viewModel => viewModel.DisplayHouseHold && viewModel.NumberInHouseHold.HasValue)
                .WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Number In Household", "0")
                .WithName("Number In Household");

            // Income must be greater than 0 and at most 9999999. For example, 0 fails the first
            // check and 10000000 fails the second. Each Must has its own When, so both checks are
            // skipped when the value is null or the household section is hidden.
            RuleFor(viewModel => viewModel.TotalHouseholdIncome)
                .Must(x => x > 0)
                .When(viewModel => viewModel.TotalHouseholdIncome.HasValue && viewModel.DisplayHouseHold)
                .WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "Total Household Income", "1")
                .Must(x => x <= 9999999)
                .When(viewModel => viewModel.TotalHouseholdIncome.HasValue && viewModel.DisplayHouseHold)
                .WithMessage(ValidationResources.ValueLessThanOrEqualTo, "Total Household Income", "9,999,999")
                .WithName("Total Household Income");
        }
    }
}
