/*
 * Validates a new legal document entry. The date added and the legal document selection are
 * required, and the document text is optional but must be 3 to 20 characters when present. A
 * custom rule also checks the order of the effective and end dates.
 */
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    /// <summary>
    /// Validator for the add legal document view model.
    /// </summary>
    public class AddLegalDocumentViewModelValidator : AbstractValidator<AddLegalDocumentViewModel>
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="AddLegalDocumentViewModelValidator" /> class.
        /// </summary>
        public AddLegalDocumentViewModelValidator()
        {
            // The length check runs only for a non-empty value, so a null or empty document
            // passes.
            RuleFor(viewModel => viewModel.Document)
                .Length(3, 20).WithMessage(ValidationResources.StringRange).When(viewModel => !string.IsNullOrEmpty(viewModel.Document))
                .WithName("Document");

            RuleFor(viewModel => viewModel.DateAddedToFile)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .WithName("Date Added To File");

            RuleFor(viewModel => viewModel.LegalDocumentId)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .WithName("Legal Document");

            // The custom rule runs alongside the property rules, and any failure it returns is
            // added to the result.
            this.Custom(EndDateAfterEffectiveDate);
        }

        /// <summary>
        /// Returns a failure keyed to EndDate only when both dates are set and the end date is
        /// earlier. Returning null means the rule passes.
        /// </summary>
        private static ValidationFailure EndDateAfterEffectiveDate(AddLegalDocumentViewModel viewModel)
        {
            if (viewModel.EndDate != null)
            {
                if (viewModel.EffectiveDate != null)
                {
                    // The comparison is strict, so an end date equal to the effective date passes.
                    if (viewModel.EndDate.Value < viewModel.EffectiveDate.Value)
                        return new ValidationFailure("EndDate", "End Date must be after the Effective Date if the Effective Date is specified.");
                    return null;
                } 
            }
            return null;
        }

        #endregion
    }
}
