/*
 * Validates the next-of-kin edit form: the name is required and must fit a comma-separated name
 * pattern, while address and phone fields are optional but length-checked when filled in.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class NextOfKinEditViewModelValidator : AbstractValidator<NextOfKinEditViewModel>
    {
        /// <summary>
        /// The name pattern accepts "DOE,JOHN" or "O'NEIL-SMITH,MARY ANN JR"; no space may follow
        /// the comma, so "DOE, JOHN" fails, and the 35-character cap comes from Length since the
        /// pattern alone allows longer names.
        /// </summary>
        public NextOfKinEditViewModelValidator()
        {
            // Format: 
            // LASTNAME,FIRSTNAME MIDDLENAME SUFFIX
            // LASTNAME,FIRSTNAME MIDDLENAME
            // LASTNAME,FIRSTNAME
            RuleFor(viewModel => viewModel.Name).NotEmpty().WithMessage(ValidationResources.RequiredField)
                .Length(3, 35).WithMessage(ValidationResources.RequiredStringLength)
                .Matches("^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}\\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$").WithMessage(ValidationResources.MatchesValidationFormat, "Name", "LASTNAME,FIRSTNAME")
                .WithName("Name");
            // IsNullOrEmpty skips only null and "", so a lone space is still checked and fails the
            // 3-character minimum.
            RuleFor(viewModel => viewModel.StreetAddressLine1)
                .Length(3, 30).When(viewModel => !string.IsNullOrEmpty(viewModel.StreetAddressLine1))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Street Address");
            RuleFor(viewModel => viewModel.City)
                .Length(3, 30).When(viewModel => !string.IsNullOrEmpty(viewModel.City))
                .WithMessage(ValidationResources.StringRange)
                .WithName("City");
            // Length(5) is an exact length: "12345" passes, "12345-6789" fails.
            RuleFor(viewModel => viewModel.ZipCode)
                .Length(5).When(viewModel => !string.IsNullOrEmpty(viewModel.ZipCode))
                .WithMessage(ValidationResources.StringLength)
                .WithName("Zip Code");
            // Phone and work phone accept 4 to 20 characters when given.
            RuleFor(viewModel => viewModel.PhoneNumber)
                .Length(4, 20).When(viewModel => !string.IsNullOrEmpty(viewModel.PhoneNumber))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Phone Number");
            RuleFor(viewModel => viewModel.WorkPhone)
                .Length(4, 20).When(viewModel => !string.IsNullOrEmpty(viewModel.WorkPhone))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Work Phone");
        }
    }
}
