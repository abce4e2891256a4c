/*
 * Validates the railroad insurance edit view model with FluentValidation. The constructor
 * registers format rules that apply only when a field has a value, plus whole-object checks:
 * either a railroad number or an MBI number is present, at least one eligibility exists, and the
 * dates are in range and in order. Date limits come from the view model's own MinDate and
 * TodayDate. AddRequiredRules can be called after construction to add NotEmpty rules for fields
 * that site settings mark as required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;
using FluentValidation;
using FluentValidation.Results;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class RailroadEditViewModelValidator : AbstractValidator<RailRoadEditViewModel>
    {
        public RailroadEditViewModelValidator()
        {
            // Both checks are skipped when the number is empty, so a blank value is valid here.
            // "12345" fails the length check. "12345A" passes the length check but fails the
            // digits-only pattern. Six spaces fail the Must, because IsNullOrWhiteSpace is true
            // for them.
            RuleFor(x => x.RailroadNumber).Must((vm, rrNum) => !string.IsNullOrWhiteSpace(rrNum) && (rrNum.Length == 6 || rrNum.Length == 9)).When(viewModel => !string.IsNullOrEmpty(viewModel.RailroadNumber)).WithMessage("Railroad Number must be 6 or 9 characters in length if specified.").Matches("^[0-9]*$").When(viewModel => !string.IsNullOrEmpty(viewModel.RailroadNumber)).WithMessage(ValidationResources.MatchesValidationFormat, "Railroad Number", "a 6 or 9 digit numeric value (ex. 123456789)").WithName("Railroad Number");

            // After the 11-character length check, the pattern fixes each position. Position 1 is
            // a digit from 1 to 9. Positions 2, 5, 8 and 9 are letters from the listed set, which
            // has no S, L, O, I, B or Z. Positions 3 and 6 are such a letter or a digit. Positions
            // 4, 7, 10 and 11 are digits. For example, "2AC3DE4FG56" passes.
            RuleFor(x => x.MbiNumber).Length(11).When(viewModel => !string.IsNullOrEmpty(viewModel.MbiNumber)).WithMessage(ValidationResources.StringLength).Matches("^[1-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][ACDEFGHJKMNPQRTUVWXY][0-9][0-9]$").When(viewModel => !string.IsNullOrEmpty(viewModel.MbiNumber)).WithMessage(ValidationResources.MatchesValidationFormat, "Railroad MBI Number", "a 11 character alpha numeric MBI number").WithName("Railroad MBI Number");

            // Accepts "LAST,FIRST" with up to two further space-separated parts. The ^ and $ bind
            // to the whole group of alternatives, so the entire string must match one of them.
            RuleFor(x => x.RailroadName).Matches("^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}\\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$").When(viewModel => !string.IsNullOrEmpty(viewModel.RailroadName)).WithMessage(ValidationResources.MatchesValidationFormat, "Railroad Name", "LAST,FIRST").WithName("Railroad Name");

            // Uses the same three-way pattern as Railroad Name. "SMITH,JOHN A" matches the second
            // alternative. "SMITH JOHN" fails because it has no comma. Spaces are allowed before
            // the comma but not in the first part after it.
            RuleFor(x => x.PrimaryCareProvider).Matches("^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}\\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$").When(viewModel => !string.IsNullOrEmpty(viewModel.PrimaryCareProvider)).WithMessage(ValidationResources.MatchesValidationFormat, "Primary Care Provider", "LAST,FIRST").WithName("Primary Care Provider");

            // Prefix becomes required only once a railroad number is entered. If RailroadNumber is
            // empty, any Prefix value is accepted.
            RuleFor(x => x.PrefixId).NotEmpty().When(viewModel => !string.IsNullOrEmpty(viewModel.RailroadNumber)).WithMessage(ValidationResources.RequiredField).NotNull().When(viewModel => !string.IsNullOrEmpty(viewModel.RailroadNumber)).WithMessage(ValidationResources.RequiredField).WithName("Prefix");

            // Each Custom rule receives the whole view model. Returning null counts as a pass, and
            // a ValidationFailure is added to the results.
            this.Custom(MbiOrHicn);

            this.Custom(ValidateEligibilities);

            this.Custom(ValidateStartAndEndDates);

            // Overload resolution picks the DateMinMax overload that matches the property's
            // declared type.
            this.Custom(viewModel => DateMinMax(viewModel.RailroadDateOfBirth, viewModel, "RailroadDateOfBirth", "Date of Birth"));

            this.Custom(viewModel => DateMinMax(viewModel.DateRailroadCcWasObtained, viewModel, "DateRailroadCcWasObtained", "Date Obtained"));
        }

        /// <summary>
        /// Fails only when both identifiers are empty. The error is keyed to EntityErrorIdentifier
        /// rather than to either field.
        /// </summary>
        private static ValidationFailure MbiOrHicn(RailRoadEditViewModel viewModel)
        {
            if (string.IsNullOrEmpty(viewModel.RailroadNumber) && string.IsNullOrEmpty(viewModel.MbiNumber))
            {
                return new ValidationFailure(viewModel.EntityErrorIdentifier, "Railroad must have either HICN or MBI Number");
            }
            return null;
        }

        /// <summary>
        /// A null date skips both checks. Both bounds are inclusive, so a date equal to MinDate or
        /// TodayDate passes. The minimum is checked first, so only one failure is ever returned.
        /// </summary>
        private static ValidationFailure DateMinMax(DateTime? date, RailRoadEditViewModel viewModel, string propertyName, string displayName = null)
        {
            if (date.HasValue)
            {
                if (date < viewModel.MinDate)
                {
                    return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueLaterThanOrEqualTo, displayName ?? propertyName, string.Format("{0:d}", viewModel.MinDate)));
                }

                if (date > viewModel.TodayDate)
                {
                    return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueEarlierThanOrEqualTo, displayName ?? propertyName, string.Format("{0:d}", viewModel.TodayDate)));
                }
            }

            return null;
        }

        /// <summary>
        /// Fails only when the birth date is strictly later than the obtained date, so both on the
        /// same day passes. If either date is missing, this check passes.
        /// </summary>
        private static ValidationFailure ValidateStartAndEndDates(RailRoadEditViewModel viewModel)
        {
            if (viewModel != null)
            {
                if (viewModel.RailroadDateOfBirth != null && viewModel.DateRailroadCcWasObtained != null)
                {
                    if (viewModel.RailroadDateOfBirth > viewModel.DateRailroadCcWasObtained)
                    {
                        // The failure is attached to the obtained date, so the error shows on that
                        // field and not on the birth date.
                        return new ValidationFailure("DateRailroadCcWasObtained", string.Format(ValidationResources.ValueLaterThan, "Date Obtained", "Railroad Date of Birth"));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same bounds and order as the nullable overload, but this one always runs both
        /// comparisons.
        /// </summary>
        private static ValidationFailure DateMinMax(DateTime date, RailRoadEditViewModel viewModel, string propertyName, string displayName = null)
        {
            if (date < viewModel.MinDate)
            {
                return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueLaterThanOrEqualTo, displayName ?? propertyName, string.Format("{0:d}", viewModel.MinDate)));
            }

            if (date > viewModel.TodayDate)
            {
                return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueEarlierThanOrEqualTo, displayName ?? propertyName, string.Format("{0:d}", viewModel.TodayDate)));
            }

            return null;
        }

        private static ValidationFailure ValidateEligibilities(RailRoadEditViewModel viewModel)
        {
            // A null list and an empty list both fail with the same entity-level message.
            if (viewModel.Eligibilities == null || viewModel.Eligibilities.Count <= 0)
            {
                return new ValidationFailure(viewModel.EntityErrorIdentifier, "Railroad must have at least one eligibility");
            }

            return null;
        }

        public void AddRequiredRules(IEnumerable<MandatoryFieldsSite> mandatoryFields)
        {
            // Flattens every site's RequiredFieldName entries and keeps only those flagged
            // Required. Each call adds new rules on top of existing ones, so calling it twice
            // gives duplicate messages.
            foreach (var fieldName in mandatoryFields.SelectMany(mandatoryField => mandatoryField.RequiredFieldName, (mandatoryField, fieldName) => new { mandatoryField, fieldName }).Where(c => c.fieldName.Required).Select(c => c.fieldName))
            {
                // Names are matched exactly and case-sensitively against the uppercase strings
                // below. Any other name is silently ignored.
                switch (fieldName.RequiredField)
                {
                    case "RAILROAD NAME":
                        RuleFor(p => p.RailroadName).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Railroad Name");
                        break;

                    case "RAILROAD DATE OF BIRTH":
                        RuleFor(p => p.RailroadDateOfBirth).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Railroad Date of Birth");
                        break;
                }
            }
        }
    }
}
