/*
 * Validates a ward transfer screen with FluentValidation: it has fixed rules for the patient, the
 * ward and the transfer date, plus two rules that run only when AddFacilityTreatingSpecialty is
 * true.
 */
using System;
using FluentValidation;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Validators
{
    /// <summary>
    /// A ward transfer needs the patient, the new ward and a transfer date; the treating specialty
    /// and attending physician only when the specialty is changed with it.
    /// </summary>
    public class TransferWardViewModelValidator : AbstractValidator<TransferWardViewModel>
    {
        public TransferWardViewModelValidator()
        {
            RuleFor(vm => vm.Patient).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Patient");
            RuleFor(vm => vm.WardLocationId).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Ward Location");
            // Only the date part is checked, so the time of day never matters. The date must be
            // after 12/31/1870 and no later than the day the validator was built: a transfer dated
            // 12/31/1870 fails, and one dated today passes.
            RuleFor(vm => vm.Datetime.Date)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .GreaterThan(new DateTime(1870, 12, 31)).WithMessage(ValidationResources.ValueLaterThan, "Transfer Datetime", "12/31/1870")
                .LessThanOrEqualTo(DateTime.Today).WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Transfer Datetime", DateTime.Today.ToShortDateString())
                .WithName("Transfer Datetime");

            When(vm => vm.AddFacilityTreatingSpecialty, () =>
            {
                RuleFor(vm => vm.SelectedFacilityTreatingSpecialty).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Facility Treating Specialty");
                RuleFor(vm => vm.AttendingPhysician).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Attending Physician");
            });
        }
    }
}
