/*
 * Checks a discharge form: a patient, a discharge type and a UB-04 discharge status must be set,
 * and the discharge date must fall from 1871-01-01 through today. A transfer facility is required
 * only while the transfer text box is shown.
 */
using System;
using FluentValidation;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Validators
{
    public class DischargePatientViewModelValidator : AbstractValidator<DischargePatientViewModel>
    {
        public DischargePatientViewModelValidator()
        {
            RuleFor(vm => vm.Patient).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Patient");
            // NotEmpty fails when the id holds its type's default or empty value.
            RuleFor(vm => vm.FacilityMovementTypeId).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Type of Discharge");
            RuleFor(vm => vm.DischargeStatusId).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Discharge Status UB-04");
            // Only the date part is compared, so a discharge at 23:00 today passes. DateTime.Today
            // and its printed message date are read once, when this constructor runs.
            RuleFor(vm => vm.Datetime.Date)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .GreaterThan(new DateTime(1870, 12, 31)).WithMessage(ValidationResources.ValueLaterThan, "Discharge Datetime", "12/31/1870")
                .LessThanOrEqualTo(DateTime.Today).WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Discharge Datetime", DateTime.Today.ToShortDateString())
                .WithName("Discharge Datetime");
            
            When(x => x.ShowTransferTextBox, () =>
            {
                // The custom message is attached only to NotEmpty; NotNull keeps the library's
                // default text.
                RuleFor(vm => vm.SelectedTransferFacility).NotNull().NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Transfer Facility");
            });

        }
      
    }
}
