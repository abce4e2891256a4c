/*
 * Requires a patient, an attending physician and a treating specialty for a specialty transfer,
 * and accepts a transfer date from 1871-01-01 through today.
 */
using System;
using FluentValidation;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Validators
{
    public class TransferSpecialtyViewModelValidator : AbstractValidator<TransferSpecialtyViewModel>
    {
        public TransferSpecialtyViewModelValidator()
        {
            RuleFor(vm => vm.Patient).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Patient");
            RuleFor(vm => vm.AttendingPhysician).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Attending Physician");
            // Only null fails here; any selected specialty object passes.
            RuleFor(vm => vm.SelectedFacilityTreatingSpecialty).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Facility Treating Specialty");

              // Datetime.Date drops the time, so any hour on today's date meets the upper bound.
              // The extra arguments fill the placeholders in the resource message text.
              RuleFor(vm => vm.Datetime.Date)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
               .GreaterThan(new DateTime(1870, 12, 31)).WithMessage(ValidationResources.ValueLaterThan, "Transfer Datetime", "12/31/1870")
               .LessThanOrEqualTo(DateTime.Today).WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Transfer Datetime", DateTime.Today.ToShortDateString())
               .WithName("Transfer Datetime");
        }
    }
}
