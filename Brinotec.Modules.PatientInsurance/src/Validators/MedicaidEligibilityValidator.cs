/*
 * Checks a Medicaid eligibility entry before it is saved. One fluent rule bounds the start date,
 * and four custom rules each return a single failure or null for a pass. Those rules check that
 * the start does not follow the end, that the entry does not clash with the entries already in the
 * model's list, and that both dates fall inside the model's own minimum and maximum. Within one
 * custom rule the first failing check wins, so a later check in it is skipped.
 */
namespace Brinotec.Modules.PatientInsurance.Validators
{
    using FluentValidation;
    using FluentValidation.Results;
    using Brinotec.Modules.PatientInsurance.Resources;
    using Brinotec.Modules.PatientInsurance.ViewModels;
    using System;
    using System.Linq;

    public class MedicaidEligibilityValidator : AbstractValidator<MedicaidEligibilityViewModel>
    {
        public MedicaidEligibilityValidator()
        {
            // The upper bound is worked out from DateTime.Today once, when the validator is built.
            // The same instance keeps that bound on later days.
            RuleFor(model => model.StartDate).NotNull().WithMessage(ValidationResources.RequiredField)
                .GreaterThan(DateTime.Parse("1/1/1960")).WithMessage(ValidationResources.ValueLaterThan, "Start Date", "1/1/1960")
                .LessThanOrEqualTo(DateTime.Today.AddYears(2)).WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Start Date", DateTime.Today.AddYears(2).ToShortDateString()).WithName("Start Date");

            // Each Custom rule runs on its own. A null result means no failure, so several rules
            // can add failures for one model.
            this.Custom(ValidateStartAndEndDates);
            this.Custom(viewModel => DateAlreadyExist(viewModel.StartDate, viewModel));
            // StartDate is a DateTime and EndDate a DateTime?, so the compiler picks the
            // non-nullable overload here and the nullable one on the next line.
            this.Custom(viewModel => DateMinAndMax(viewModel.StartDate, viewModel));
            this.Custom(viewModel => DateMinAndMax(viewModel.EndDate, viewModel));
        }

        private static ValidationFailure ValidateStartAndEndDates(MedicaidEligibilityViewModel viewModel)
        {
            if (viewModel != null)
            {
                // Equal dates pass. With no end date set, the entry is taken as open-ended and
                // nothing is checked.
                if (viewModel.EndDate != null && viewModel.StartDate > viewModel.EndDate.GetValueOrDefault())
                {
                    return new ValidationFailure("EndDate", String.Format(ValidationResources.ValueLaterThan, "End Date", "Start Date"));
                }
            }

            return null;
        }

        private static ValidationFailure DateAlreadyExist(DateTime startDate, MedicaidEligibilityViewModel viewModel)
        {
            // The clash checks run only for an empty ID with a non-empty list. The
            // end-before-start check further down runs in every case.
            if (viewModel.MedicaidEligibilities != null && string.IsNullOrEmpty(viewModel.ID) && viewModel.MedicaidEligibilities.Count > 0)
            {
                // The ID test repeats the outer one. The branch turns on whether the selected
                // entry is already in the list: absent means a new entry is being added.
                if (string.IsNullOrEmpty(viewModel.ID) && !viewModel.MedicaidEligibilities.Contains(viewModel.MedicaidEligibility))
                {
                    // Only the day parts are compared, so a time of day on either value does not
                    // matter.
                    if (viewModel.MedicaidEligibilities.Any(coverage => coverage.StartDate.Date == startDate.Date))
                    {
                        return new ValidationFailure("StartDate", "Eligibility Date already exists.");
                    }

                    if (viewModel.CoverageType != null) {
                        // An overlap means the new start falls before the end of an existing entry of
                        // the same type (or that entry has no end) and the new end falls after that
                        // entry's start (or the new entry has no end).
                        // With 3/1–6/1 on file, a start of 4/15 fails, but 6/1 passes because the
                        // end is exclusive. An equal start is caught by the check above. An
                        // inactivated entry (end equal to start) covers no days and never overlaps.
                        if (viewModel.MedicaidEligibilities.Any(cov => cov.CoverageType == viewModel.CoverageType && cov.EndDate != cov.StartDate && (!cov.EndDate.HasValue || startDate.Date < cov.EndDate.Value.Date) && (!viewModel.EndDate.HasValue || viewModel.EndDate.Value.Date > cov.StartDate.Date)))
                        {
                            return new ValidationFailure("StartDate", "You have entered a coverage date range which overlaps with another already.");
                        }
                    }
                }
                else if (viewModel.StartDate != viewModel.MedicaidEligibility.StartDate)
                {
                    if (viewModel.MedicaidEligibilities.Any(coverage => coverage.StartDate.Date == startDate.Date))
                    {
                        return new ValidationFailure("StartDate", "Eligibility Date already exists.");
                    }
                    if (viewModel.CoverageType != null)
                    {
                        // Only the new start is tested here, against other entries of the same
                        // type. With 3/1–6/1 on file, moving the start to 4/15 fails. Moving it to
                        // 2/1 passes, because the start must fall strictly after the other entry's
                        // start.
                        if (viewModel.MedicaidEligibilities.Any(cov => !Equals(cov, viewModel.MedicaidEligibility) && viewModel.CoverageType.Equals(cov.CoverageType) && startDate.Date > cov.StartDate.Date && (!cov.EndDate.HasValue || startDate.Date < cov.EndDate.Value)))
                        {
                            return new ValidationFailure("StartDate", "You have entered a coverage date range which overlaps with another already.");
                        }
                    }
                }
            }

            // This reports the same condition as ValidateStartAndEndDates, but against StartDate
            // instead of EndDate.
            if (viewModel.EndDate != null)
            {
                if (startDate > viewModel.EndDate.Value)
                {
                    return new ValidationFailure("StartDate", "Start Date can't be greater than End Date.");
                }
            }

            return null;
        }

        private static ValidationFailure DateMinAndMax(DateTime date, MedicaidEligibilityViewModel viewModel)
        {
            // Reads the model's StartDate and checks the maximum first, so a start outside both
            // bounds shows only the maximum message. A date equal to either bound passes.
            if (viewModel.StartDate > viewModel.MaxEligibilityDate)
            {
                return new ValidationFailure("StartDate", String.Format(ValidationResources.ValueEarlierThanOrEqualTo, "Start Date", string.Format("{0:d}", viewModel.MaxEligibilityDate)));
            }

            if (viewModel.StartDate < viewModel.MinEligibilityDate)
            {
                return new ValidationFailure("StartDate", String.Format(ValidationResources.ValueLaterThanOrEqualTo, "Start Date", string.Format("{0:d}", viewModel.MinEligibilityDate)));
            }

            return null;
        }

        private static ValidationFailure DateMinAndMax(DateTime? date, MedicaidEligibilityViewModel viewModel)
        {
            // An open-ended entry skips both checks. When a value is set, the bounds are
            // inclusive, as for the start date.
            if (viewModel.EndDate != null)
            {
                if (viewModel.EndDate > viewModel.MaxEligibilityDate)
                {
                    return new ValidationFailure("EndDate", String.Format(ValidationResources.ValueEarlierThanOrEqualTo, "End Date", string.Format("{0:d}", viewModel.MaxEligibilityDate)));
                }

                if (viewModel.EndDate < viewModel.MinEligibilityDate)
                {
                    return new ValidationFailure("EndDate", String.Format(ValidationResources.ValueLaterThanOrEqualTo, "End Date", string.Format("{0:d}", viewModel.MinEligibilityDate)));
                }
            }
            return null;
        }
    }
}
