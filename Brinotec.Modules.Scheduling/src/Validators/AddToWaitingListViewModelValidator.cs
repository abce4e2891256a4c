/*
 * Checks the add-to-waiting-list form: a patient, clinic, reason and priority must be chosen and a
 * recall date supplied, each failing with the shared required-field message.
 */
using FluentValidation;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.ViewModels;

namespace Brinotec.Modules.Scheduling.Validators
{
    public class AddToWaitingListViewModelValidator : AbstractValidator<AddToWaitingListViewModel>
    {
        public AddToWaitingListViewModelValidator()
        {
            RuleFor(viewModel => viewModel.SelectedPatient)
                .NotEmpty()
                    .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                    .WithMessage(ValidationResources.RequiredField)
                .WithName("Patient");
            // The WithName labels, such as "Clinic" for ResourceId, are the names used in failure
            // messages rather than the property names.
            RuleFor(viewModel => viewModel.ResourceId)
                .NotEmpty()
                    .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                    .WithMessage(ValidationResources.RequiredField)
                .WithName("Clinic");
            // Only NotNull guards the date, so any non-null value passes, even a default one, and
            // no range check is made.
            RuleFor(model => model.RecallDate)
                .NotNull()
                    .WithMessage(ValidationResources.RequiredField)
                .WithName("Recall Date");
            // NotEmpty also rejects a type's default value, so an unselected numeric id of 0 fails
            // even though it is not null.
            RuleFor(viewModel => viewModel.ReasonAddedToListId)
                .NotEmpty()
                    .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                    .WithMessage(ValidationResources.RequiredField)
                .WithName("Reason");
            RuleFor(viewModel => viewModel.PriorityId)
                .NotEmpty()
                    .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                    .WithMessage(ValidationResources.RequiredField)
                .WithName("Priority");
        }
    }
}
