/*
 * Requires a patient and a room-bed before a bed transfer.
 */
using FluentValidation;
using Brinotec.Modules.Adt.ViewModels;
using Brinotec.Modules.Adt.Resources;

namespace Brinotec.Modules.Adt.Validators
{
    public class TransferBedViewModelValidator : AbstractValidator<TransferBedViewModel>
    {
        public TransferBedViewModelValidator()
        {
            RuleFor(vm => vm.Patient).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Patient");
            // NotEmpty also rejects the id type's default value, not only null.
            RuleFor(vm => vm.RoomBedId).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Room-Bed");
        }
    }
}
