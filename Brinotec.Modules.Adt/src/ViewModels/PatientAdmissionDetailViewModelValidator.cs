/*
 * Validates a patient admission detail view model with FluentValidation rules that are all
 * registered once in the constructor. Most fields are required values or selections that report
 * ValidationResources.RequiredField. Date limits use DateTime.Today as read when the validator is
 * constructed, so an instance kept past midnight still compares against the day it was created. A
 * custom rule passes the admission, discharge and last provider/specialty change dates to
 * ValidateDischargeDate to check how they relate.
 */
using System;
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    public class PatientAdmissionDetailViewModelValidator : AbstractValidator<PatientAdmissionDetailViewModel>
    {
        public PatientAdmissionDetailViewModelValidator()
        {
            // Accepts admission times from 12/31/1870 through the end of today, because
            // LessThan(today + 1 day) admits every time before the next midnight. Both bounds
            // share one message, formatted with "Admission Date" and "12/31/1870".
            RuleFor(viewModel => viewModel.AdmissionDateTime)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .GreaterThanOrEqualTo(new DateTime(1870, 12, 31))
                .WithMessage(ValidationResources.DateRangeLessToday, "Admission Date", "12/31/1870")
                .LessThan(DateTime.Today.AddDays(1))
                .WithMessage(ValidationResources.DateRangeLessToday, "Admission Date", "12/31/1870")
                .WithName("Admission Date");

            // A null result from ValidateDischargeDate adds no error; a returned failure is added
            // to the results.
            this.Custom(viewModel => ValidateDischargeDate(viewModel.AdmissionDateTime, viewModel.DischargeDatetime,
                viewModel.LastProviderSpecialtyChangeDateTime));

            RuleFor(viewModel => viewModel.AdmissionTypeUb04Id)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Admission Type");

            RuleFor(viewModel => viewModel.AdmissionSourceUb04Id)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Admission Source");

            // NotEmpty already rejects 0 for a numeric id; GreaterThan(0) also rejects negative
            // ids with the same required-field message.
            RuleFor(viewModel => viewModel.FacilityMovementTypeId)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .GreaterThan(0)
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Movement Type");

            RuleFor(viewModel => viewModel.SelectedAddWard)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Ward");

            RuleFor(viewModel => viewModel.ShortDiagnosis)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Diagnosis");

            RuleFor(viewModel => viewModel.SelectedFacilityTreatingSpecialty)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Facility Treating Specialty");

            // The Length check runs only when the text is not blank, so the field may stay empty,
            // but any entered value must be 3 to 30 characters long.
            RuleFor(viewModel => viewModel.ReferringProvider)
                .Length(3, 30).When(viewModel => !string.IsNullOrWhiteSpace(viewModel.ReferringProvider))
                .WithName("Referring Provider");

            RuleFor(viewModel => viewModel.SelectedAdmittingProvider)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Admitting Provider");

            RuleFor(viewModel => viewModel.SelectedAttendingProvider)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Attending Provider");

            // A second rule on ShortDiagnosis. An empty string fails both this length range and
            // the required rule above, so it can produce two messages.
            RuleFor(viewModel => viewModel.ShortDiagnosis)
                 .Length(3, 30)
                 .WithMessage(ValidationResources.RequiredStringRange)
                 .WithName("Diagnosis");

            // By default When applies to every validator earlier in this chain, so the transfer
            // facility is required only while ShowTransferTextBox is true.
            RuleFor(viewModel => viewModel.SelectedTransferFacility)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .When(vm => vm.ShowTransferTextBox)
                .WithName("Transfer Facility");

            // The limit is today plus one day minus one second, which is 23:59:59 today. An unset
            // (default) discharge date passes because it is the earliest possible value.
            RuleFor(viewModel => viewModel.DischargeDatetime)
                .LessThanOrEqualTo(DateTime.Today.AddDays(1).AddSeconds(-1))
                .WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Discharge Date",
                             DateTime.Today.ToString("MM/dd/yyyy"));


        }

        /// <summary>
        /// Returns null and skips both checks when any of the three dates is unset. Otherwise the
        /// checks run in order and the first one that fails is returned. Because the comparisons
        /// are strict, a discharge equal to the admission or to the last change time passes. For
        /// example, admission 10:00 and discharge 09:00 on the same day return the admission
        /// failure.
        /// </summary>
        private static ValidationFailure ValidateDischargeDate(DateTime admission, DateTime discharge, DateTime lastProviderSpecialtyChangeDateTime)
        {
            if (discharge == default(DateTime) || admission == default(DateTime) ||
                lastProviderSpecialtyChangeDateTime == default(DateTime)) return null;

            if (discharge < admission)
                return new ValidationFailure("EntityError",
                    "Discharge Date should be greater than Admission Date");

            if (discharge < lastProviderSpecialtyChangeDateTime)
                return new ValidationFailure("EntityError",
                    "Discharge Date should be greater than the last Provider/Specialy change date");

            return null;

        }
    }
}
