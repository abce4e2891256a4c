/*
 * Validates a Railroad eligibility view model with FluentValidation. Declarative rules check
 * required fields, the person code length and a fixed start-date window. Custom checks then
 * compare each date against bounds carried on the view model and compare the end date with the
 * start date and the date of birth. In both DateMinMax overloads a true flag selects
 * MinEligibilityDate..MaxEligibilityDate and false selects MinDate..TodayDate. The first bound
 * that fails returns a ValidationFailure, and null means the check passed.
 */
using System;
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    /// <summary>
    /// Validation of Railroad eligibility.
    /// </summary>
    public class RailroadEligibilityValidator : AbstractValidator<RailroadEligibilityViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RailroadEligibilityValidator" /> class.
        /// </summary>
        public RailroadEligibilityValidator()
        {
            // The lower bound is exclusive and the upper bound inclusive, and both are evaluated
            // once when this constructor runs. A validator built on a given day therefore keeps
            // that day plus two years as its limit for as long as the instance lives.
            RuleFor(model => model.StartDate).NotNull().WithMessage(ValidationResources.RequiredField)
                .GreaterThan(DateTime.Parse("1/1/1960")).WithMessage(ValidationResources.ValueLaterThan, "Start Date", "1/1/1960")
                .LessThanOrEqualTo(DateTime.Today.AddYears(2)).WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Start Date", DateTime.Today.AddYears(2).ToShortDateString())
                .WithName("Start Date");

            // The length rule applies only to a non-empty value, so null or an empty string
            // passes. "A" fails at one character, "AB" passes, and eleven characters fail.
            RuleFor(viewModel => viewModel.PersonCode).Length(2, 10).When(viewModel => !String.IsNullOrEmpty(viewModel.PersonCode))
                .WithMessage(ValidationResources.StringLength)
                .WithName("Person Code");

            RuleFor(model => model.CoverageType).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Coverage Type");

            // The When condition guards only this NotNull, so a null Plan is accepted unless
            // IsDCoverageType is true.
            RuleFor(model => model.Plan)
                .NotNull().When(model => model.IsDCoverageType).WithMessage(ValidationResources.DoubleRequiredField, "Plan", "D Coverage")
                .WithName("Plan");

            // StartDate and EndDate are checked against the eligibility window, while DateOfBirth
            // uses the general MinDate..TodayDate window. The overload called depends on whether
            // each property is a nullable DateTime.
            this.Custom(viewModel => DateMinMax(viewModel.StartDate, viewModel, true, "StartDate", "Start Date"));
            this.Custom(viewModel => DateMinMax(viewModel.EndDate, viewModel, true, "EndDate", "End Date"));
            this.Custom(viewModel => DateMinMax(viewModel.DateOfBirth, viewModel, false, "DateOfBirth", "Date of Birth"));
            // This check runs separately from the EndDate bounds check, so EndDate can receive two
            // failures in one validation pass.
            this.Custom(ValidateStartAndEndDates);
        }

        /// <summary>
        /// Validates dates against minimum and maximum values.
        /// </summary>
        /// <param name="date">The date to validate.</param>
        /// <param name="viewModel">The view model for which to validate dates.</param>
        /// <param name="eligibility">Date type to validate (true = eligibility dates, false = normal dates).</param>
        /// <param name="propertyName">Property name.</param>
        /// <param name="displayName">Display name.</param>
        /// <returns>
        /// ValidationFailure object or null
        /// </returns>
        private static ValidationFailure DateMinMax(DateTime? date, RailroadEligibilityViewModel viewModel, bool eligibility, String propertyName, String displayName = null)
        {
            // A null date passes in both branches; only a present value is compared.
            if (eligibility)
            {
                if (date != null)
                {
                    // Both bounds are inclusive, so a date equal to MinEligibilityDate or
                    // MaxEligibilityDate passes, matching the "or equal to" messages. The lower
                    // bound is tested first, so it is the only failure reported.
                    if (date < viewModel.MinEligibilityDate)
                        return new ValidationFailure(propertyName,
                                  string.Format(ValidationResources.ValueLaterThanOrEqualTo,
                                                (displayName ?? propertyName), viewModel.MinEligibilityDate.ToShortDateString()));

                    if (date > viewModel.MaxEligibilityDate)
                        return new ValidationFailure(propertyName,
                                  string.Format(ValidationResources.ValueEarlierThanOrEqualTo,
                                                (displayName ?? propertyName), viewModel.MaxEligibilityDate.ToShortDateString()));
                }
            }
            else if (date != null)
            {
                // The upper bound is TodayDate from the view model rather than the system clock,
                // so the caller controls what counts as today.
                if (date < viewModel.MinDate)
                    return new ValidationFailure(propertyName,
                              string.Format(ValidationResources.ValueLaterThanOrEqualTo,
                                            (displayName ?? propertyName), viewModel.MinDate.ToShortDateString()));

                if (date > viewModel.TodayDate)
                    return new ValidationFailure(propertyName,
                              string.Format(ValidationResources.ValueEarlierThanOrEqualTo,
                                            (displayName ?? propertyName), viewModel.TodayDate.ToShortDateString()));
            }

            // Returning null tells the custom rule that no failure occurred.
            return null;
        }

        /// <summary>
        /// Validates dates against minimum and maximum values.
        /// </summary>
        /// <param name="date">The date to validate.</param>
        /// <param name="viewModel">The view model for which to validate dates.</param>
        /// <param name="eligibility">Date type to validate (true = eligibility dates, false = normal dates).</param>
        /// <param name="propertyName">Property name.</param>
        /// <param name="displayName">Display name.</param>
        /// <returns>
        /// ValidationFailure object or null
        /// </returns>
        private static ValidationFailure DateMinMax(DateTime date, RailroadEligibilityViewModel viewModel, bool eligibility, String propertyName, String displayName = null)
        {
            // Same logic as the nullable overload, but with no null check because a plain DateTime
            // always has a value.
            if (eligibility)
            {
                if (date < viewModel.MinEligibilityDate)
                    return new ValidationFailure(propertyName,
                              string.Format(ValidationResources.ValueLaterThanOrEqualTo,
                                            (displayName ?? propertyName), viewModel.MinEligibilityDate.ToShortDateString()));

                if (date > viewModel.MaxEligibilityDate)
                    return new ValidationFailure(propertyName,
                              string.Format(ValidationResources.ValueEarlierThanOrEqualTo,
                                            (displayName ?? propertyName), viewModel.MaxEligibilityDate.ToShortDateString()));
            }
            else
            {
                if (date < viewModel.MinDate)
                    return new ValidationFailure(propertyName,
                              string.Format(ValidationResources.ValueLaterThanOrEqualTo,
                                            (displayName ?? propertyName), viewModel.MinDate.ToShortDateString()));

                if (date > viewModel.TodayDate)
                    return new ValidationFailure(propertyName,
                              string.Format(ValidationResources.ValueEarlierThanOrEqualTo,
                                            (displayName ?? propertyName), viewModel.TodayDate.ToShortDateString()));
            }

            return null;
        }

        /// <summary>
        /// Validates start and end dates.
        /// </summary>
        /// <param name="viewModel">The view model for which to validate dates.</param>
        /// <returns>
        /// ValidationFailure object or null
        /// </returns>
        private static ValidationFailure ValidateStartAndEndDates(RailroadEligibilityViewModel viewModel)
        {
            // A null view model produces no failure here.
            if (viewModel != null)
            {
                // With no end date the coverage is open-ended, so neither ordering check applies.
                if (viewModel.EndDate != null)
                {
                    // Only a start strictly after the end fails, so equal dates pass. For example,
                    // a start of 3/1 with an end of 2/1 fails.
                    if (viewModel.StartDate > viewModel.EndDate)
                        return new ValidationFailure("EndDate",
                                                     string.Format(ValidationResources.ValueLaterThan, "End Date", "Start Date"));

                    // This runs only when the start ordering passed, so at most one EndDate
                    // failure comes from this method.
                    if (viewModel.DateOfBirth != null && viewModel.DateOfBirth > viewModel.EndDate)
                        return new ValidationFailure("EndDate",
                                                     string.Format(ValidationResources.ValueLaterThan, "End Date", "Date of Birth"));
                }
            }

            return null;
        }
    }
}
