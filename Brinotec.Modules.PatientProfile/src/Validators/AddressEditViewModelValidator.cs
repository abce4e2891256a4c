using System;
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    /// <summary>
    /// Optional text fields are length-checked only when non-empty. Null or "" skips their rule.
    /// </summary>
    public class AddressEditViewModelValidator : AbstractValidator<AddressEditViewModel>
    {
        public AddressEditViewModelValidator()
        {
            // Line 1 is the only required street line and allows a longer range (3–30) than lines
            // 2 and 3 (3–20).
            RuleFor(viewModel => viewModel.StreetLine1).NotEmpty().WithMessage(ValidationResources.RequiredField).Length(3, 30).WithMessage(ValidationResources.RequiredStringRange).WithName("Street Address [Line 1]");
            // IsNullOrEmpty does not treat spaces as empty, so "  " is checked and fails at length
            // 2, while "   " passes at length 3.
            RuleFor(viewModel => viewModel.StreetLine2).Length(3, 20).When(viewModel => !string.IsNullOrEmpty(viewModel.StreetLine2)).WithMessage(ValidationResources.StringRange).WithName("Street Address [Line 2]");
            RuleFor(viewModel => viewModel.StreetLine3).Length(3, 20).When(viewModel => !string.IsNullOrEmpty(viewModel.StreetLine3)).WithMessage(ValidationResources.StringRange).WithName("Street Address [Line 3]");
			// City accepts 3–15 characters of any kind, e.g. "Ely" passes and "St" fails.
			RuleFor(viewModel => viewModel.City).Length(3, 15).When(viewModel => !string.IsNullOrEmpty(viewModel.City)).WithMessage(ValidationResources.StringRange).WithName("City");
			// Only 5 digits or 9 straight digits match, e.g. "12345" or "123456789".
			RuleFor(viewModel => viewModel.ZipCode).Matches(@"^[0-9]{5}(?:[0-9]{4})?$").WithMessage(ValidationResources.MatchesValidationFormat, "Zip Code", "a 5 digit or 9 digit numeric value (12345) or (12345-6789)").When(viewModel => !string.IsNullOrEmpty(viewModel.ZipCode)).WithName("Zip Code");
			// No rule here requires either postal field or stops a form from filling both ZipCode
			// and NonUsPostalCode.
			RuleFor(viewModel => viewModel.NonUsPostalCode).Length(3, 15).When(viewModel => !string.IsNullOrEmpty(viewModel.NonUsPostalCode)).WithMessage(ValidationResources.StringRange).WithName("Foreign Zip Code");
			// The three phone fields share the 4–20 range with no digit or format check, so "abcd"
			// passes.
			RuleFor(viewModel => viewModel.ResidencePhone).Length(4, 20).When(viewModel => !string.IsNullOrEmpty(viewModel.ResidencePhone)).WithMessage(ValidationResources.StringRange).WithName("Residence Phone");
			RuleFor(viewModel => viewModel.WorkPhone).Length(4, 20).When(viewModel => !string.IsNullOrEmpty(viewModel.WorkPhone)).WithMessage(ValidationResources.StringRange).WithName("Work Phone");
			RuleFor(viewModel => viewModel.OtherPhone).Length(4, 20).When(viewModel => !string.IsNullOrEmpty(viewModel.OtherPhone)).WithMessage(ValidationResources.StringRange).WithName("Other Phone");
            // NotEmpty is the only check here, so any non-empty value is accepted without a length
            // limit.
            RuleFor(viewModel => viewModel.CurrentCommunity).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Current Community");
            // The date must fall after 12/31/1870 and no later than today. Both bounds report the
            // same message, so either failure reads alike.
            RuleFor(viewModel => viewModel.CommunityJoiningDate).NotEmpty().WithMessage(ValidationResources.RequiredField).GreaterThan(new DateTime(1870, 12, 31)).WithMessage(ValidationResources.DateRangeLessToday, "Community Joining Date", "12/31/1870").LessThanOrEqualTo(DateTime.Today).WithMessage(ValidationResources.DateRangeLessToday, "Community Joining Date", "12/31/1870").WithName("Community Joining Date");
        }
    }
}
