/*
 * The only rule requires notes on the notes edit form: NotEmpty rejects null, empty and
 * whitespace-only text, showing the RequiredField message under the label "Notes".
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class NotesEditViewModelValidator : AbstractValidator<NotesEditViewModel>
    {
        public NotesEditViewModelValidator()
        {
            RuleFor(viewModel => viewModel.Notes)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Notes");
        }
    }
}
