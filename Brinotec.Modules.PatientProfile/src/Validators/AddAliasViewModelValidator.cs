/*
 * Registers the rules for adding an alias. First and last names are required, 1 to 16 characters,
 * and limited to letters, apostrophes and hyphens; the last name may also contain spaces. The
 * middle name is optional.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    /// <summary>
    /// 	Validator for the add alias view model
    /// </summary>
    public class AddAliasViewModelValidator : AbstractValidator<AddAliasViewModel>
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="AddAliasViewModelValidator" /> class.
        /// </summary>
        public AddAliasViewModelValidator()
        {
            // One format description feeds the MatchesValidationFormat message of all three name
            // rules.
            var safeNameFormat = "a name without any numbers or special characters, and a maximum length of 16 characters";            

            // Length caps the value at 16 even though the pattern would accept 28, so 16 is the
            // real limit; "O'Neil-Smith" (12 characters) passes both.
            RuleFor(viewModel => viewModel.FirstName)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .Length(1, 16).WithMessage(ValidationResources.RequiredStringRange)
                .Matches(@"^[a-zA-Z'-]{1,28}$")
                .WithMessage(ValidationResources.MatchesValidationFormat, "First Name", safeNameFormat)
                .WithName("First Name")
                ;
           

            // The pattern here also allows a space, so "De Luca" passes as a last name but not as
            // a first name.
            RuleFor(viewModel => viewModel.LastName)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .Length(1, 16).WithMessage(ValidationResources.RequiredStringRange)
                .Matches(@"^[a-zA-Z '-]{1,28}$")
                .WithMessage(ValidationResources.MatchesValidationFormat, "Last Name", safeNameFormat)
                .WithName("Last Name")                
                ;


            // The When condition guards only the Length check, and the pattern accepts zero
            // characters, so an empty middle name passes while a filled one is held to 25.
            RuleFor(viewModel => viewModel.MiddleName)
                .Length(1, 25).WithMessage(ValidationResources.StringRange).When(viewModel => !string.IsNullOrEmpty(viewModel.MiddleName))
                .Matches(@"^[a-zA-Z'-]{0,27}$")
                .WithMessage(ValidationResources.MatchesValidationFormat, "Middle Name", safeNameFormat)
                .WithName("Middle Name")
                ;
        }

        #endregion
    }
}
