/*
 * Validates a new legal name. First and last names are required and limited to letters,
 * apostrophes and hyphens, up to 28 characters, with spaces also allowed in the last name. The
 * middle name and document number are optional but length-checked when present. The change date
 * and proof provided are required.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{   
    /// <summary>
    /// 	Validator for the add legal name view model
    /// </summary>
    public class AddLegalNameViewModelValidator : AbstractValidator<AddLegalNameViewModel>
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="AddLegalNameViewModelValidator" /> class.
        /// </summary>
        public AddLegalNameViewModelValidator()
        {
            // No Length rule is set here, so the pattern's {1,28} alone sets the maximum;
            // "Anne-Marie" (10 characters) passes.
            RuleFor(viewModel => viewModel.FirstName)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .Matches(@"^[a-zA-Z'-]{1,28}$")
                .WithMessage(ValidationResources.MatchesValidationFormat, "First Name", "a name without any numbers or special characters, and a maximum length of 28 characters")
                .WithName("First Name")
                ;


            // The space in this pattern lets a multi-part surname such as "Van Dyke" pass.
            RuleFor(viewModel => viewModel.LastName)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .Matches(@"^[a-zA-Z '-]{1,28}$")
                .WithMessage(ValidationResources.MatchesValidationFormat, "Last Name", "a name without any numbers or special characters, and a maximum length of 28 characters")
                .WithName("Last Name")
                ;


            // The pattern allows up to 27 characters, but Length caps a non-empty value at 25, so
            // 25 is the real limit; an empty value skips Length and matches the pattern.
            RuleFor(viewModel => viewModel.Mi)
                .Length(1, 25).WithMessage(ValidationResources.StringRange).When(viewModel => !string.IsNullOrEmpty(viewModel.Mi))
                .Matches(@"^[a-zA-Z'-]{0,27}$")
                .WithMessage(ValidationResources.MatchesValidationFormat, "Middle Name", "a name without any numbers or special characters, and a maximum length of 25 characters.")
                .WithName("Middle Name")
                ;

            // A null or empty document number passes; otherwise it must be 3 to 20 characters, so
            // "AB" fails and "ABC" passes.
            RuleFor(viewModel => viewModel.DocumentNumber)
                .Length(3, 20).WithMessage(ValidationResources.StringRange).When(viewModel => !string.IsNullOrEmpty(viewModel.DocumentNumber))
                .WithName("Document Number");


            // NotEmpty fails on null or on the type's default value.
            RuleFor(viewModel => viewModel.DateChanged)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .WithName("Date Changed")
                ;

            // The same NotEmpty rule requires a proof selection to be chosen.
            RuleFor(viewModel => viewModel.ProofProvidedId)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .WithName("Proof Provided");
        }

        #endregion
    }
}
