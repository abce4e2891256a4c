/*
 * Validates one guarantor eligibility period. Fixed bounds check the start date, and a custom rule
 * checks the optional end date against limits carried on the view model.
 */
using System;

using FluentValidation;
using FluentValidation.Results;

using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class GuarantorEligibilityValidator : AbstractValidator<GuarantorEligibilityViewModel>
    {
        public GuarantorEligibilityValidator()
        {
            // The start date must be later than 1/1/1960 and no more than two years after the day
            // this validator was constructed. The bound is not recalculated on later validations.
            RuleFor(model => model.StartDate)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .GreaterThan(DateTime.Parse("1/1/1960"))
                .WithMessage(ValidationResources.ValueLaterThan, "Start Date","1/1/1960")
                .LessThanOrEqualTo(DateTime.Today.AddYears(2))
                .WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Start Date" ,(DateTime.Today.AddYears(2)).ToShortDateString())
                .WithName("Start Date");
            
            this.Custom(viewModel => EndDateMinMaxRule(viewModel.EndDate, viewModel));
        }

        /// <summary>
        /// A missing end date passes. Otherwise MaxEligibilityDate is checked before
        /// MinEligibilityDate, so at most one failure is returned, reported under the EndDate
        /// property.
        /// </summary>
        private static ValidationFailure EndDateMinMaxRule(DateTime? date, GuarantorEligibilityViewModel viewModel)
        {
            if (viewModel.EndDate.HasValue)
            {
                if (viewModel.EndDate > viewModel.MaxEligibilityDate)
                    return new ValidationFailure("EndDate",
                        string.Format(ValidationResources.ValueEarlierThanOrEqualTo, "End Date", string.Format("{0:d}", viewModel.MaxEligibilityDate)));
                if (viewModel.EndDate < viewModel.MinEligibilityDate)
                    return new ValidationFailure("EndDate",
                        string.Format(ValidationResources.ValueLaterThanOrEqualTo, "End Date", string.Format("{0:d}", viewModel.MinEligibilityDate)));
            }
            return null;
        }
    }
}
