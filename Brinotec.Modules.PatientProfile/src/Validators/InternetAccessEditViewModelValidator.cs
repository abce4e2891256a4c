using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;



namespace Brinotec.Modules.PatientProfile.Validators
{
    /// <summary>
    /// Validator class for the InternetAccessEditViewModel.
    /// </summary>
    public class InternetAccessEditViewModelValidator : AbstractValidator<InternetAccessEditViewModel>
    {
        /// <summary>
        /// Standard Constructor.
        /// </summary>
        public InternetAccessEditViewModelValidator()
        {
            // Setup rules for the EmailAddress.
            RuleFor(viewModel => viewModel.EmailAddress)
                .Length(3, 255)
                    .When(viewModel => !string.IsNullOrEmpty(viewModel.EmailAddress))
                        .WithMessage(ValidationResources.StringRange)
                .EmailAddress()
                    .When(viewModel => !string.IsNullOrEmpty(viewModel.EmailAddress))
                        .WithMessage(ValidationResources.MatchesValidationFormat, "Email Address", "EMAIL@PROVIDER.COM");

            // Setup Rules for the Internet Access Get.
            RuleFor(viewModel => viewModel.InternetAccessQuestionCanYouAccessTheInternet)
                .NotEmpty()
                    .WithMessage(ValidationResources.RequiredField)
                        .WithName("Has Internet Access");

            
            // Runs after the property rules and yields at most one failure, tied to the view
            // model's EntityErrorIdentifier rather than a single property.
            this.Custom(ValidateInternetAccessMethods);
        }

        /// <summary>
        /// Validates that an internet access location is selected.
        /// </summary>
        /// <param name="viewModel">The InternetAccessEditViewModel</param>
        /// <returns>The ValidationFailure.</returns>
        private static FluentValidation.Results.ValidationFailure ValidateInternetAccessMethods(InternetAccessEditViewModel viewModel)
        {
            // Validate only if internet access is availalbe true.
            if (viewModel.InternetAccessQuestionCanYouAccessTheInternet != null && (bool)viewModel.InternetAccessQuestionCanYouAccessTheInternet == false)
            {
                // An explicit "no" needs no location; an unanswered question (null) falls through,
                // so a location is still demanded until the user answers "no".
                return null;
            }
            // Else if there are no locations selected, return an error.
            else if (viewModel.SelectedAccessTheWebFromList == null
                || viewModel.SelectedAccessTheWebFromList.Count <= 0)
            {
                // A null list and an empty list are treated alike: both mean nothing was chosen.
                return new FluentValidation.Results.ValidationFailure(viewModel.EntityErrorIdentifier,
                    string.Format(ValidationResources.InternetAccessLocationsRequired));
            }

            // Otherwise there is no failure.
            return null;

        }
    }
}
