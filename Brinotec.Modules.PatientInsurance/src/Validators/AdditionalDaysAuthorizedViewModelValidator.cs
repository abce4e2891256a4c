using System;

using FluentValidation;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    /// <summary>
    /// Validates the extra authorization form; exactly one of days or visits is required, chosen by
    /// IsOutpatient, and the date must fall after 12/31/1870 and no later than today.
    /// </summary>
    public class AdditionalDaysAuthorizedViewModelValidator : AbstractValidator<AdditionalDaysAuthorizedViewModel>
    {
        /// <summary>
        /// DateTime.Today is read when the validator is built, so an instance kept past midnight
        /// compares against the earlier day. The fixed date is built from its parts, so it does not
        /// depend on the current culture.
        /// </summary>
        public AdditionalDaysAuthorizedViewModelValidator()
        {
            // Date Authorization Obtained
            RuleFor(viewModel => viewModel.DateAuthObtained).NotNull().WithMessage(ValidationResources.RequiredField).GreaterThan(new DateTime(1870, 12, 31)).
                WithMessage(ValidationResources.ValueLaterThan, "Date Authorization Obtained", "12/31/1870").LessThanOrEqualTo(DateTime.Today).
                WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Date Authorization Obtained", DateTime.Today.ToShortDateString()).WithName("Date Authorization Obtained");

            // Number of Days Authorized
            RuleFor(viewModel => viewModel.NumberOfDaysAuthorized).NotEmpty().When(x => !x.IsOutpatient).WithMessage(ValidationResources.ConditionalRequiredField, "Number of Days Authorized", "Outpatient").
            NotNull().When(x => !x.IsOutpatient).WithMessage(ValidationResources.ConditionalRequiredField, "Number of Days Authorized", "Outpatient").WithName("Number of Days Authorized");

            // Number of Visits Authorized
            RuleFor(viewModel => viewModel.NumberOfVisitsAuthorized).NotEmpty().When(x => x.IsOutpatient).WithMessage(ValidationResources.ConditionalRequiredField, "Number of Visits Authorized", "Inpatient").
            NotNull().When(x => x.IsOutpatient).WithMessage(ValidationResources.ConditionalRequiredField, "Number of Visits Authorized", "Inpatient").WithName("Number of Visits Authorized");
            
            // Reference Number
            RuleFor(viewModel => viewModel.ReferenceNumber).NotNull().WithMessage(ValidationResources.RequiredField).
            NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Reference Number");
        }
    }
}
