/*
 * Checks a language-editing view model's required selections, with several requirements depending
 * on whether the primary language, preferred language or other selected languages carry code
 * "144". A custom hook run with the rules never reports an error; it posts UI-thread updates that
 * fill in and lock, or unlock, the English proficiency field.
 */
using System.Linq;
using System.Windows;
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    /// <summary>
    /// Validator for the LanguagesEditViewModel
    /// </summary>
    public class LanguageEditViewModelValidator : AbstractValidator<LanguagesEditViewModel>
    {
        /// <summary>
        /// Standard Constructor
        /// </summary>
        public LanguageEditViewModelValidator()
        {
            RuleFor(viewModel => viewModel.PrimaryLanguage)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                    .WithName("Primary Language");

            // Preferred language is only required when there is no primary language or its code is
            // not "144".
            RuleFor(viewModel => viewModel.PreferredLanguage)
                .NotNull().When(viewModel => viewModel.PrimaryLanguage == null || viewModel.PrimaryLanguage.Code != "144").WithMessage(ValidationResources.RequiredField)
                .NotEmpty().When(viewModel => viewModel.PrimaryLanguage == null || viewModel.PrimaryLanguage.Code != "144").WithMessage(ValidationResources.RequiredField)
                    .WithName("Preferred Language");

            // A rule's When gates every earlier validator in its chain by default, so NotNull and
            // NotEmpty here both run only when the primary code is "144".
            RuleFor(vm => vm.EnglishProficiencyId)
                .NotNull()
                    .NotEmpty().When(vm => vm.PrimaryLanguage != null && vm.PrimaryLanguage.Code == "144")
                        .WithMessage(ValidationResources.RequiredField)
                            .WithName("English Proficiency");

            // A second rule on the same property, so proficiency is also required when any other
            // selected language has code "144".
            RuleFor(vm => vm.EnglishProficiencyId)
                .NotNull()
                    .NotEmpty().When(vm => vm.SelectedOtherLanguages.Any(x => x.Code == "144"))
                        .WithMessage(ValidationResources.RequiredField)
                            .WithName("English Proficiency");

            // Interpreter is required only for a primary language whose code is not "144"; with no
            // primary language, this check is skipped.
            RuleFor(vm => vm.InterpreterRequiredId)
                .NotNull()
                    .NotEmpty().When(vm => vm.PrimaryLanguage != null && vm.PrimaryLanguage.Code != "144")
                        .WithMessage(ValidationResources.RequiredField)
                            .WithName("Interpreter");

            this.Custom(EnglishProficiencyValidation);
        }

        /// <summary>
        /// Always returns null, so it adds no failures. Example: primary "X" with no other "144"
        /// and preferred null or "Y" posts proficiency "NA" and disables it; preferred "144" falls
        /// through and re-enables it.
        /// </summary>
        private static FluentValidation.Results.ValidationFailure EnglishProficiencyValidation(LanguagesEditViewModel vm)
        {
            if (vm.PrimaryLanguage != null
                && vm.PrimaryLanguage.Code != "144"
                && !vm.SelectedOtherLanguages.Any(x => x.Code == "144"))
            {
                if (vm.PreferredLanguage == null)
                {
                    // BeginInvoke queues the change on the UI dispatcher, so the view model is
                    // updated after validation returns, not during it.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        vm.EnglishProficiencyId = "NA";
                        vm.ProficiencyEnabled = false;
                    });
                    return null;

                }

                if (vm.PreferredLanguage != null && vm.PreferredLanguage.Code != "144")
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        vm.EnglishProficiencyId = "NA";
                        vm.ProficiencyEnabled = false;
                    });
                    return null;
                }
            }
            // Reached when the primary language is missing or "144", another selected language is
            // "144", or the preferred language is "144".
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                vm.ProficiencyEnabled = true;
            });
            return null;
        }

        private static FluentValidation.Results.ValidationFailure ValidateOtherLanguagesSpoken(LanguagesEditViewModel viewModel)
        {
            return null;
        }
    }
}
