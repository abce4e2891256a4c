/*
 * Checks a survey view model's two dates: each must fall within the view model's MinDate to
 * TodayDate range, inclusive, and the survey date must not come after the signature date. The
 * constructor registers three Custom rules, and each returns a ValidationFailure keyed to a
 * property name, or null when it passes. The two DateMinMax overloads share the range check, and
 * the nullable one skips a date that has no value.
 */
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;
using System;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class MspShortSurveyViewModelValidator : AbstractValidator<MspShortSurveyViewModel>

    {

        public MspShortSurveyViewModelValidator()
        {

            // The C# overload chosen here depends on the property's declared type, nullable or
            // not.
            this.Custom(viewModel => DateMinMax(viewModel.DateSurveyGiven, viewModel, "DateSurveyGiven", "Date Survey Given"));

            this.Custom(viewModel => DateMinMax(viewModel.SignatureDate, viewModel, "SignatureDate", "Signature Date"));

            this.Custom(ValidateStartAndEndDates);

        }

        private static ValidationFailure DateMinMax(DateTime? date, MspShortSurveyViewModel viewModel, String propertyName, String displayName = null)

        {

            // A missing date is not an error here, so any required-value rule must come from
            // elsewhere.
            if (date.HasValue)

            {

                // Both bounds are inclusive: a date exactly equal to MinDate or TodayDate passes,
                // while one a day before MinDate fails here.
                if (date < viewModel.MinDate)

                    return new ValidationFailure(propertyName, String.Format(ValidationResources.ValueLaterThanOrEqualTo, displayName ?? propertyName, string.Format("{0:d}", viewModel.MinDate)));

                if (date > viewModel.TodayDate)

                    return new ValidationFailure(propertyName, String.Format(ValidationResources.ValueEarlierThanOrEqualTo, displayName ?? propertyName, string.Format("{0:d}", viewModel.TodayDate)));

            }

            return null;

        }

        /// <summary>
        /// This overload does the same range check with no null case, so every date is compared.
        /// </summary>
        private static ValidationFailure DateMinMax(DateTime date, MspShortSurveyViewModel viewModel, String propertyName, String displayName = null)

        {

                if (date < viewModel.MinDate)

                    return new ValidationFailure(propertyName, String.Format(ValidationResources.ValueLaterThanOrEqualTo, displayName ?? propertyName, string.Format("{0:d}", viewModel.MinDate)));

                if (date > viewModel.TodayDate)

                    return new ValidationFailure(propertyName, String.Format(ValidationResources.ValueEarlierThanOrEqualTo, displayName ?? propertyName, string.Format("{0:d}", viewModel.TodayDate)));

            return null;

        }

        private static ValidationFailure ValidateStartAndEndDates(MspShortSurveyViewModel viewModel)

        {

            // Equal dates pass. If these properties are nullable, a missing value makes the lifted
            // comparison false, so no failure is raised.
            if (viewModel != null && viewModel.DateSurveyGiven > viewModel.SignatureDate)

            {

                // Error: Start cannot be later than end date.

                return new ValidationFailure("SignatureDate", String.Format(ValidationResources.ValueLaterThan, "Signature Date", "Date Survey Was Given"));

            }

            return null;

        }

    }

}
