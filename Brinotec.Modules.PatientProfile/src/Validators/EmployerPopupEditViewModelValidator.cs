/*
 * Validates the employer popup edit form with FluentValidation: Name is required and
 * length-limited, while every other field is optional and has its length checked only when it
 * holds text. Each length rule reports the shared StringRange message under a readable display
 * name instead of the property name.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class EmployerPopupEditViewModelValidator : AbstractValidator<EmployerPopupEditViewModel>
    {
        public EmployerPopupEditViewModelValidator()
        {
            // Length bounds are inclusive, so a 3-character name passes and a 26-character one
            // fails. WithMessage attaches to the validator just before it, so NotEmpty and Length
            // each report their own text.
            RuleFor(viewModel => viewModel.Name).NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .Length(3, 25).WithMessage(ValidationResources.StringRange)
                .WithName("Name");

            // The When guard stops an empty abbreviation from failing Length(2, 4) because of its
            // zero length. "ABCDE" has length 5 and fails.
            RuleFor(viewModel => viewModel.Abbreviation)
                .Length(2, 4)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.Abbreviation))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Abbreviation");

            RuleFor(viewModel => viewModel.StreetAddress)
                .Length(3, 40)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.StreetAddress))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Street Address");

            RuleFor(viewModel => viewModel.StreetAddressLine2)
                .Length(3, 40)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.StreetAddressLine2))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Street Address Line 2");

            RuleFor(viewModel => viewModel.City)
                .Length(3, 12)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.City))
                .WithMessage(ValidationResources.StringRange)
                .WithName("City");

            RuleFor(viewModel => viewModel.Zip)
                .Length(5, 10)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.Zip))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Zip Code");

            // Length counts every character of the raw string, so separators such as dashes count
            // toward the 8 to 13 limit.
            RuleFor(viewModel => viewModel.Phone)
                .Length(8, 13)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.Phone))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Phone");
        }
    }
}
