/*
 * Validates the sexual orientation and gender identity edit form with FluentValidation rules that
 * the constructor registers. Legal sex, its supporting document and the document's effective date
 * are checked together. The pronoun, gender identity and sexual orientation "Other" text boxes
 * become required only when their matching Other flag is true, and all three report under the
 * display name "Other".
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.ViewModels;
using Brinotec.Modules.PatientProfile.Resources;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class SogiEditViewModelValidator : AbstractValidator<SogiEditViewModel>
    {
        public SogiEditViewModelValidator()
        {
            /* 
              Rules for legal sex
             */

            RuleFor(viewModel => viewModel.LegalDocumentId).NotEmpty().When(x => !string.IsNullOrEmpty(x.LegalSexId)).WithMessage(ValidationResources.RequiredField).WithMessage("Enter the type of document provided by the patient. Legal Sex documents only!").WithName("Legal Document");

            // The effective date becomes required under the same condition as the document: as
            // soon as any legal sex is picked.
            RuleFor(viewModel => viewModel.EffectiveDateLS).NotEmpty().When(x => !string.IsNullOrEmpty(x.LegalSexId)).WithMessage(ValidationResources.RequiredField).WithMessage("Enter the Effective Date on the document provided by the patient.").WithName("Effective Date");

            // Together with the document rule above, legal sex may stay empty only when a document
            // id of 1 or more is set; for example, an empty legal sex with document id 0 fails
            // here.
            RuleFor(viewModel => viewModel.LegalSexId).NotEmpty().When(x => x.LegalDocumentId < 1).WithMessage(ValidationResources.RequiredField).WithMessage("Enter the Legal Sex from the document provided by the patient.").WithName("Legal Sex");

            /*
            Rules for Pronouns
            */

            RuleFor(viewModel => viewModel.PronounsOther).NotEmpty().When(x => x.IsOtherPronoun == true).WithMessage(ValidationResources.RequiredField).WithMessage("Enter the specific Pronouns provided by the patient, separated with commas.").WithName("Other");
            
            /*
            Rules for GI
            */
            
            RuleFor(viewModel => viewModel.GIOther).NotEmpty().When(x => x.IsOtherGI == true).WithMessage(ValidationResources.RequiredField).WithMessage("Enter the specific Gender Identity(s) provided by the patient.").WithName("Other");
            /*
            Rules for SO
            */

            RuleFor(viewModel => viewModel.SOOther).NotEmpty().When(x => x.IsOtherSO == true).WithMessage(ValidationResources.RequiredField).WithMessage("Enter the specific Sexual Orientation(s) provided by the patient.").WithName("Other");
        }
    }
}
