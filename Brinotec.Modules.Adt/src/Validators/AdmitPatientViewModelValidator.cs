/*
 * Holds the rules a patient admission must pass. Each rule is registered once in the constructor
 * and runs when the view model is validated, with failures reported under the given display names.
 * Most fields are simply required.
 */
using System;
using System.Globalization;
using FluentValidation;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.ViewModels;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Validators
{
    public class AdmitPatientViewModelValidator : AbstractValidator<AdmitPatientViewModel>
    {
        public AdmitPatientViewModelValidator()
        {
            RuleFor(vm => vm.Patient).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Patient");
            // NotEmpty rejects null, empty strings and the type's default value, so an id left at
            // its default fails even when it is not null.
            RuleFor(vm => vm.AdmissionTypeUb04Id).NotNull().NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Admission Type UB04");
            RuleFor(vm => vm.AdmissionSourceUb04Id).NotNull().NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Admission Source Ub04");
            RuleFor(vm => vm.FacilityMovementTypeId).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Admission Type");
            // The diagnosis must be 3 to 30 characters long: "Flu" passes and "Fx" fails.
            RuleFor(vm => vm.ShortDiagnosis).NotEmpty().NotNull().WithMessage(ValidationResources.RequiredField).Length(3, 30).WithName("Short Diagnosis");
            RuleFor(vm => vm.WardLocationId).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Ward Location");
            RuleFor(vm => vm.SelectedFacilityTreatingSpecialty).NotEmpty().NotNull().WithMessage(ValidationResources.RequiredField).WithName("Facility Treating Specialty");
            RuleFor(vm => vm.AdmittingProvider).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Admitting Provider");
            RuleFor(vm => vm.AttendingPhysician).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Attending Physician");
            // Only the calendar date is checked, so any time today passes. The lower bound is
            // parsed month first with the invariant culture. The upper bound and the date shown in
            // its message come from DateTime.Today when the constructor runs.
            RuleFor(vm => vm.Datetime.Date)
                .NotNull()
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .GreaterThan(DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture)).WithMessage(ValidationResources.ValueLaterThan, "Admission Datetime", "12/31/1870")
                .LessThanOrEqualTo(DateTime.Today).WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Admission Datetime", DateTime.Today.ToShortDateString()).WithName("Admission Datetime");
        }
    }

}
