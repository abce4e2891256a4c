/*
 * Validates a third-party liability view model with FluentValidation. The constructor registers a
 * fixed set of field rules, and AddRequiredRules can later add NotEmpty rules driven by site
 * configuration. Most text rules run only when the field is non-empty, so blank optional fields
 * pass; required checks come from DateOfInjury and the added rules. Two custom rules compare date
 * pairs through ValidateStartAndEndDates. AddRequiredRules must be called before validation for
 * its rules to take part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class ThirdPartyLiabilityViewModelValidator : AbstractValidator<ThirdPartyLiabilityViewModel>
    {
        public ThirdPartyLiabilityViewModelValidator()
        {
            RuleFor(viewModel => viewModel.DateOfInjury)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Date of Injury");

            // The regex accepts LAST,FIRST with no space after the comma, optionally followed by
            // up to two more space-separated parts. Example: "Smith,John A B". The ^ and $ anchors
            // apply to all three alternatives, so the whole string must match one of them.
            RuleFor(viewModel => viewModel.ResponsiblePartyName)
                .Matches("^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}\\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.ResponsiblePartyName))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Responsible Party Name", "LAST,FIRST")
                .WithName("Responsible Party Name");

            // Three forms are accepted. The first is nine digits with optional space or dash
            // separators, whose first three are not 666 and do not start with 9, e.g.
            // "123-45-6789". The second is nine digits of any kind followed by P, so
            // "666-12-3456P" passes. The third is a lone "P". The 666 lookahead applies only to
            // the first form.
            RuleFor(viewModel => viewModel.ResponsiblePartySsn)
                .Matches("^(?!666)([0-8]\\d{2})([ -]?)\\d\\d([ -]?)\\d{4}$|^([0-9]\\d{2})([ -]?)\\d\\d([ -]?)\\d{4}P$|^P$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.ResponsiblePartySsn))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Responsible Party SSN", "a 9 digit numeric value (111-22-3333)")
                .WithName("Responsible Party SSN");

            // Uses the same LAST,FIRST pattern as the responsible party name.
            RuleFor(viewModel => viewModel.PatientsAttorney)
                .Matches("^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}\\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.PatientsAttorney))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Patient's Attorney", "LAST,FIRST")
                .WithName("Patient's Attorney");

            // Length bounds are inclusive: a two-character value fails and a 45-character value
            // passes. Empty or null values skip the rule.
            RuleFor(viewModel => viewModel.PolicyNumber)
                .Length(3, 45)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.PolicyNumber))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Policy Number");

            RuleFor(viewModel => viewModel.CauseOfInjury)
                .Length(3, 30)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.CauseOfInjury))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Cause of Injury");

            RuleFor(viewModel => viewModel.DescriptionOfInjury)
                .Length(3, 45)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.DescriptionOfInjury))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Description of Injury");

            RuleFor(viewModel => viewModel.Notes)
                .Length(3, 45)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.Notes))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Notes");

            RuleFor(viewModel => viewModel.ClaimNumber)
                .Length(3, 15)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.ClaimNumber))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Claim Number");
            
            RuleFor(viewModel => viewModel.ContactInfo)
                .Length(1, 30)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.ContactInfo))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Contact Info");

            // In this FluentValidation API, a Custom rule that returns null adds no failure. A
            // returned failure is attached to the property it names, here EndingDate.
            this.Custom(viewModel => ValidateStartAndEndDates(viewModel.EffectiveDate, viewModel.EndingDate, "EndingDate",
                    string.Format(ValidationResources.ValueLaterThanOrEqualTo, "End Date" , "Effective Date")));

            this.Custom(viewModel => ValidateStartAndEndDates(viewModel.DisabilityStartDate, viewModel.WorkReturnAuthDate, "WorkReturnAuthDate", 
                    string.Format(ValidationResources.ValueLaterThanOrEqualTo, "Authorized To Return To Work", "Disability Date")));
        }

        /// <summary>
        /// Fails only when both dates are present and the start is strictly later. Equal dates
        /// pass, and a missing date on either side passes. Example: a start one day after the end
        /// returns a failure carrying propertyName and displayMessage.
        /// </summary>
        private static ValidationFailure ValidateStartAndEndDates(DateTime? startDate, DateTime? endDate, string propertyName, string displayMessage)
        {
            if (startDate.HasValue && endDate.HasValue)
            {
                if (startDate.Value > endDate.Value)
                {
                    return new ValidationFailure(propertyName, displayMessage);
                }
            }

            return null;
        }

        public void AddRequiredRules(IEnumerable<MandatoryFieldsSite> mandatoryFields)
        {
            // Flattens every site's RequiredFieldName entries into one sequence and keeps only
            // those marked Required.
            var requiredFieldNames = mandatoryFields.SelectMany(mandatoryField => mandatoryField.RequiredFieldName, (mandatoryField, fieldName) => new { mandatoryField, fieldName })
                .Where(c => c.fieldName.Required).Select(c => c.fieldName);

            foreach (var fieldName in requiredFieldNames)
            {
                // Matching is on the exact, case-sensitive text, and names other than "POLICY
                // NUMBER" add nothing. A name listed twice adds the rule twice, which gives two
                // failures for one empty field.
                switch (fieldName.RequiredField)
                {
                    case "POLICY NUMBER":
                        // This rule sits alongside the constructor's Length rule, which skips
                        // empty values. Together, an empty policy number fails and a present one
                        // must be 3 to 45 characters.
                        this.RuleFor(viewModel => viewModel.PolicyNumber).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Policy Number");
                        break;
                }
            }
        }
    }
}
