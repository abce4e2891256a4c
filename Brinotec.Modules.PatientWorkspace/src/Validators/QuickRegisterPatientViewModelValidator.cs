/*
 * Declares FluentValidation rules in the constructor for quick patient registration. First and
 * last names are required and limited to letters, apostrophes and hyphens, and last names may also
 * contain spaces. Middle name and suffix are checked only when filled in. SSN and
 * reason-for-no-SSN are each required only when the other is empty. The health record number,
 * birth date range and sex are also checked.
 */
using FluentValidation;
using Brinotec.Modules.PatientWorkspace.Resources;
using Brinotec.Modules.PatientWorkspace.ViewModels;
using System;

namespace Brinotec.Modules.PatientWorkspace.Validators
{
    public class QuickRegisterPatientViewModelValidator : AbstractValidator<QuickRegisterPatientViewModel>
    {
        public QuickRegisterPatientViewModelValidator()
        {
            // Length and Matches both cap the name at 28 characters, and the regex rejects spaces
            // and digits, so "O'Neil" passes but "Mary Ann" fails.
            RuleFor(viewModel => viewModel.FirstName).NotEmpty().WithMessage(ValidationResources.RequiredField).Length(1, 28).WithMessage(ValidationResources.RequiredStringRange).Matches("^[a-zA-Z'-]{1,28}$").WithMessage(ValidationResources.MatchesValidationFormat, "First Name", @"a name without any numbers or special characters, and a maximum length of 28 characters.").WithName("First Name");
            // The space inside the character class is the only difference from the first-name
            // rule, so "Van Der Berg" passes here.
            RuleFor(viewModel => viewModel.LastName).NotEmpty().WithMessage(ValidationResources.RequiredField).Length(1, 28).WithMessage(ValidationResources.RequiredStringRange).Matches("^[a-zA-Z '-]{1,28}$").WithMessage(ValidationResources.MatchesValidationFormat, "Last Name", @"a name without any numbers or special characters, and a maximum length of 28 characters.").WithName("Last Name");
            // When applies to the Length check before it, and the regex allows zero characters, so
            // an empty value passes both. Length stops at 25 while the regex would allow 27, so 25
            // is the limit that decides.
            RuleFor(viewModel => viewModel.MiddleInitial).Length(1, 25).WithMessage(ValidationResources.StringRange).When(viewModel => !string.IsNullOrEmpty(viewModel.MiddleInitial)).Matches("^[a-zA-Z'-]{0,27}$").WithMessage(ValidationResources.MatchesValidationFormat, "Middle Name", @"a name without any numbers or special characters, and a maximum length of 25 characters.").WithName("Middle Name");
            RuleFor(viewModel => viewModel.Suffix).Matches("^[a-zA-Z'-]{0,10}$").WithMessage(ValidationResources.MatchesValidationFormat, "Suffix").When(viewModel => !string.IsNullOrEmpty(viewModel.Suffix)).WithName("Suffix");
            // This rule and the reason-for-no-SSN rule together require at least one of the two
            // fields, and if both are empty, both errors show.
            RuleFor(viewModel => viewModel.SocialSecurityNumber).NotEmpty().WithMessage(ValidationResources.ConditionalRequiredField, "SSN", "Reason for no SSN").When(viewModel => string.IsNullOrEmpty(viewModel.ReasonForNoSsnId)).WithName("Social Security Number");
            // First alternative: nine digits with an optional space or hyphen after the third and
            // fifth digits, first digit 0-8 and not starting with 666. Second: the same layout
            // with any first digits plus a trailing P. Third: a lone P. So "666-12-3456" fails,
            // but "666-12-3456P" passes.
            RuleFor(viewModel => viewModel.SocialSecurityNumber).Matches(@"^(?!666)([0-8]\d{2})([ -]?)\d\d([ -]?)\d{4}$|^([0-9]\d{2})([ -]?)\d\d([ -]?)\d{4}P$|^P$").WithMessage(ValidationResources.MatchesValidationFormat, "SSN", "a 9 digit numeric value (123-45-6789)").When(viewModel => !string.IsNullOrEmpty(viewModel.SocialSecurityNumber)).WithName("Social Security Number");
            RuleFor(viewModel => viewModel.ReasonForNoSsnId).NotEmpty().WithMessage(ValidationResources.ConditionalRequiredField, "Reason for no SSN", "SSN").When(viewModel => string.IsNullOrEmpty(viewModel.SocialSecurityNumber)).WithName("Reason For No SSN");
            RuleFor(viewModel => viewModel.HealthRecordNumber).NotEmpty().WithMessage(ValidationResources.RequiredField).When(viewModel => !viewModel.AutoGenerateHrn);
            RuleFor(viewModel => viewModel.HealthRecordNumber).Matches(@"^(T\d{5}|\d{1,6})$").WithMessage(ValidationResources.MatchesValidationFormat, "Health Record Number", "12345 Or T12345").WithName("Health Record Number");
            // The lower bound is exclusive, so 12/31/1870 itself fails. DateTime.Today is read
            // once when the validator is built, which fixes the upper bound and its message for
            // that instance.
            RuleFor(viewModel => viewModel.DateOfBirth).GreaterThan(new DateTime(1870, 12, 31)).WithMessage(ValidationResources.DateRangeLessToday, "Date of Birth", "12/31/1870").LessThanOrEqualTo(DateTime.Today).WithMessage(ValidationResources.DateRangeLessToday, "Date of Birth", DateTime.Today.ToShortDateString()).WithName("Date of Birth");
            RuleFor(viewModel => viewModel.GenderId).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Sex");
        }
    }
}
