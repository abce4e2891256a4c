/*
 * Checks a new health record number: it is required, at most 6 characters, and must be either 'T'
 * followed by five digits or 1 to 6 digits.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    /// <summary>
    /// Validator for the ChangeHealthRecordNumber view model
    /// </summary>
    public class ChangeHrnViewModelValidator : AbstractValidator<ChangeHrnViewModel>
    {
        public ChangeHrnViewModelValidator()
        {
            // "T12345" matches the first branch and "42" the second, while "X12345" matches
            // neither and fails.
            RuleFor(viewModel => viewModel.RecordNumber)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .Length(1, 6).WithMessage(ValidationResources.RequiredStringRange)
                .Matches(@"^(T\d{5}|\d{1,6})$").WithMessage(ValidationResources.MatchesValidationFormat, "Health Record Number", "12345 Or A12345")
                .WithName("Health Record Number");
        }
    }
}
