/*
 * Validates a Medicare eligibility view model with FluentValidation. Declarative rules check
 * required fields, the Person Code length and a fixed Start Date window, while custom rules
 * compare Start and End Date and check each date against bounds the view model carries itself.
 * Each custom rule returns one failure or null, so one property such as Start Date can collect
 * messages from both kinds of rule.
 */
using FluentValidation;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;
using System;
using FluentValidation.Results;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class MedicareEligibilityValidator : AbstractValidator<MedicareEligibilityViewModel>
    {
        public MedicareEligibilityValidator()
        {
            // The window is exclusive of 1/1/1960 and inclusive of two years ahead.
            // DateTime.Today.AddYears(2) is evaluated once, when the validator is constructed, so
            // a long-lived instance keeps the limit from its construction day.
            RuleFor(model => model.StartDate).NotNull().WithMessage(ValidationResources.RequiredField)
                .GreaterThan(DateTime.Parse("1/1/1960")).WithMessage(ValidationResources.ValueLaterThan, "Start Date", "1/1/1960")
                .LessThanOrEqualTo(DateTime.Today.AddYears(2)).WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Start Date", DateTime.Today.AddYears(2).ToShortDateString()).WithName("Start Date");

            // A null or empty code skips the check; otherwise "A" fails and "AB" passes.
            RuleFor(viewModel => viewModel.PersonCode).Length(2, 10).When(viewModel => !string.IsNullOrEmpty(viewModel.PersonCode))
                .WithMessage(ValidationResources.StringLength).WithName("Person Code");

            RuleFor(model => model.CoverageType).NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField).WithName("Coverage Type");

            // Plan is required only when IsDCoverageType is true.
            RuleFor(model => model.Plan).NotNull().When(model => model.IsDCoverageType)
                .WithMessage(ValidationResources.DoubleRequiredField, "Plan", "D Coverage").WithName("Plan");

            // Custom rules run in addition to the RuleFor rules above; a null return adds no
            // failure.
            this.Custom(ValidateStartAndEndDates);
            // Start and End Date use the eligibility bounds and Date of Birth uses MinDate to
            // TodayDate. The overload that runs depends on whether the property is nullable.
            this.Custom(viewModel => DateMinMax(viewModel.StartDate, viewModel, true, "StartDate", "Start Date"));
            this.Custom(viewModel => DateMinMax(viewModel.EndDate, viewModel, true, "EndDate", "End Date"));
            this.Custom(viewModel => DateMinMax(viewModel.DateOfBirth, viewModel, false, "DateOfBirth", "Date of Birth"));
        }

        /// <summary>
        /// The failure is attached to EndDate, not StartDate. A missing end date gives no failure,
        /// and equal dates pass because the comparison is strict.
        /// </summary>
        private static ValidationFailure ValidateStartAndEndDates(MedicareEligibilityViewModel viewModel)
        {
            if (viewModel != null)
            {
                if (viewModel.EndDate.HasValue && viewModel.StartDate > viewModel.EndDate)
                {
                    return new ValidationFailure("EndDate", String.Format(ValidationResources.ValueLaterThan, "End Date", "Start Date"));
                }
            }
            return null;
        }

        /// <summary>
        /// A null date always passes. Both bounds are inclusive, and the lower bound is tested
        /// first, so at most one failure is returned. For example, with MinEligibilityDate
        /// 1/1/2020, a date of 12/31/2019 fails with the minimum shown in short date format.
        /// </summary>
        private static ValidationFailure DateMinMax(Nullable<DateTime> date, MedicareEligibilityViewModel viewModel, bool eligibility, string propertyName, string displayName = null)
        {
            if (eligibility)
            {
                if (date.HasValue)
                {
                    if (date < viewModel.MinEligibilityDate)
                    {
                        // Without a display name, the message uses the raw property name.
                        return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueLaterThanOrEqualTo, (displayName ?? propertyName), String.Format("{0:d}", viewModel.MinEligibilityDate)));
                    }

                    if (date > viewModel.MaxEligibilityDate)
                    {
                        return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueEarlierThanOrEqualTo, (displayName ?? propertyName), String.Format("{0:d}", viewModel.MaxEligibilityDate)));
                    }
                }
            }
            else
            {
                if (date.HasValue)
                {
                    if (date < viewModel.MinDate)
                    {
                        return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueLaterThanOrEqualTo, (displayName ?? propertyName), String.Format("{0:d}", viewModel.MinDate)));
                    }

                    if (date > viewModel.TodayDate)
                    {
                        return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueEarlierThanOrEqualTo, (displayName ?? propertyName), String.Format("{0:d}", viewModel.TodayDate)));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same checks as the nullable overload, for non-nullable dates, which are always compared.
        /// </summary>
        private static ValidationFailure DateMinMax(DateTime date, MedicareEligibilityViewModel viewModel, bool eligibility, string propertyName, string displayName = null)
        {
            if (eligibility)
            {
                if (date < viewModel.MinEligibilityDate)
                {
                    return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueLaterThanOrEqualTo, (displayName ?? propertyName), String.Format("{0:d}", viewModel.MinEligibilityDate)));
                }

                if (date > viewModel.MaxEligibilityDate)
                {
                    return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueEarlierThanOrEqualTo, (displayName ?? propertyName), String.Format("{0:d}", viewModel.MaxEligibilityDate)));
                }
            }
            else
            {
                if (date < viewModel.MinDate)
                {
                    return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueLaterThanOrEqualTo, (displayName ?? propertyName), String.Format("{0:d}", viewModel.MinDate)));
                }

                if (date > viewModel.TodayDate)
                {
                    return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueEarlierThanOrEqualTo, (displayName ?? propertyName), String.Format("{0:d}", viewModel.TodayDate)));
                }
            }

            return null;
        }
    }
}
