/*
 * Validates the private insurance edit form. The constructor registers fixed rules for required
 * fields, name format, date bounds and string lengths, plus a cross-field check on the eligibility
 * dates. AddRequiredRules adds further rules from site mandatory-field settings, so it has to be
 * called on an instance before validation for those rules to apply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class PrivateInsuranceEditViewModelValidator : AbstractValidator<PrivateInsuranceEditViewModel>
    {
        #region Constructor

        public PrivateInsuranceEditViewModelValidator()
            : base()
        {
            RuleFor(viewModel => viewModel.PolicyHolder)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Policy Holder");

            // Accepts "LAST,FIRST" with one or two optional extra space-separated name parts, such
            // as "O'Neil,Mary Ann Lee", and allows no space after the comma; empty values skip the
            // check, so the field stays optional.
            RuleFor(viewModel => viewModel.PrimaryCareProvider)
                .Matches(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.PrimaryCareProvider))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Primary Care Provider", "LAST,FIRST")
                .WithName("Primary Care Provider");

            RuleFor(viewModel => viewModel.RelationshipToInsuredId)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Relationship To Insurer");

            // The date string is parsed with the invariant culture as month/day/year, so the lower
            // bound does not change with the machine's locale.
            RuleFor(model => model.EligibilityStartDate)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .GreaterThan(Convert.ToDateTime("12/31/1870", CultureInfo.InvariantCulture))
                .WithMessage(ValidationResources.ValueLaterThan, "Eligibility Start Date", "12/31/1870")
                .WithName("Eligibility Start Date");

            // Length is checked only when a value is present, so an empty code passes while "A"
            // fails as too short.
            RuleFor(viewModel => viewModel.PersonCode)
                .Length(2, 10)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.PersonCode))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Person Code");

            // Unlike PersonCode, whitespace-only values also skip this length check.
            RuleFor(viewModel => viewModel.PolicyNumber)
                .Length(3, 20)
                .When(viewModel => !string.IsNullOrWhiteSpace(viewModel.PolicyNumber))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Policy Number");

            // Custom receives the whole view model, which lets the check compare two properties.
            this.Custom(ValidateStartAndEndDates);
        }

        /// <summary>
        /// Reports a failure on EligibilityEndDate when the start date is after the end date;
        /// returning null means the check passed, and a missing end date is treated as open-ended.
        /// </summary>
        private static ValidationFailure ValidateStartAndEndDates(PrivateInsuranceEditViewModel viewModel)
        {
            if (viewModel != null)
            {
                if (viewModel.EligibilityEndDate != null &&
                    viewModel.EligibilityStartDate > viewModel.EligibilityEndDate)
                    return new ValidationFailure("EligibilityEndDate",
                        string.Format(ValidationResources.ValueLaterThan, "Eligibility End Date", "Eligibility Start Date"));
            }

            return null;
        }

        #endregion Constructor

        public void AddRequiredRules(IEnumerable<MandatoryFieldsSite> mandatoryFields)
        {
            // Flattens every site's RequiredFieldName list and keeps only the entries marked
            // Required.
            var ruleToAdd = (from mandatoryField in mandatoryFields
                             from fieldName in mandatoryField.RequiredFieldName
                             select new { mandatoryField, fieldName }).Where(c => c.fieldName.Required).Select(c => c.fieldName);

            foreach (RequiredFieldName requiredField in ruleToAdd)
            {
                // Names are compared upper-cased, so "Policy number" also matches; unrecognised
                // names fall to default and add no rule.
                switch (requiredField.RequiredField.ToUpper())
                {
                    case "POLICY NUMBER":
                        RuleFor(viewModel => viewModel.PolicyNumber)
                            .NotEmpty()
                            .When(viewmodel => viewmodel.PatientIsPolicyHolder)
                            .WithMessage(ValidationResources.RequiredField)
                            .WithName("Policy Number");
                        break;

                    default:
                        break;
                }
            }
        }
    }
}
