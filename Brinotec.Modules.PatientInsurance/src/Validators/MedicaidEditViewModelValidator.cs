/*
 * Validates a Medicaid edit view model with FluentValidation. The constructor registers fixed
 * rules for the name fields, Medicaid number, rate code, state and two dates. It also adds a
 * whole-object check that at least one eligibility exists. The name fields share one LAST,FIRST
 * pattern. AddRequiredRules can be called afterwards to add NotEmpty rules for fields that site
 * configuration marks as required, and these join the constructor's rules on every later
 * validation.
 */
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class MedicaidEditViewModelValidator : AbstractValidator<MedicaidEditViewModel>
    {
        /// <summary>
        /// The ^ and $ anchors apply to the whole group of alternatives, so the entire string must
        /// match one of them.
        /// </summary>
        private const string LastCommaFirstNamePattern = @"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$";

        /// <summary>
        /// Used only as text in the lower-bound date messages; the comparisons themselves use the
        /// view model's MinDate.
        /// </summary>
        private const string LowCalendarBoundaryDate = "12/31/1870";

        public MedicaidEditViewModelValidator()
        {
            // The When condition covers both the pattern and the length check, so an empty or null
            // insured name passes. The pattern takes a last name, a comma with no following space,
            // a first name, and up to two more space-separated words. For example, "O'Neil,Mary
            // Ann" matches the second alternative, while "Smith, John" fails because a space
            // cannot follow the comma.
            RuleFor(viewModel => viewModel.InsuredName).Matches(LastCommaFirstNamePattern).WithMessage(ValidationResources.MatchesValidationFormat, "Insured Name", "LAST,FIRST")
               .Length(3, 50)
               .When(viewModel => !string.IsNullOrEmpty(viewModel.InsuredName))
               .WithMessage(ValidationResources.StringRange)
               .WithName("Insured Name");


            // A null name is already caught by NotEmpty, so both checks report the same required
            // message.
            RuleFor(viewModel => viewModel.MedicaidName).NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .Length(3, 30).WithMessage(ValidationResources.RequiredStringRange)
                .Matches(LastCommaFirstNamePattern).WithMessage(ValidationResources.MatchesValidationFormat, "Medicaid Name", "LAST,FIRST")
                .WithName("Medicaid Name");

            // The Medicaid number is required and must be 6 to 30 characters long; its content is
            // not checked.
            RuleFor(viewModel => viewModel.MedicaidNumber).NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .Length(6, 30).WithMessage(ValidationResources.RequiredStringRange)
                .WithName("Medicaid Number");

            RuleFor(viewModel => viewModel.PrimaryCareProvider).Matches(LastCommaFirstNamePattern)
                .WithMessage(ValidationResources.MatchesValidationFormat, "Primary Care Provider", "LAST,FIRST")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.PrimaryCareProvider))
                .WithName("Primary Care Provider");

            // The rate code is optional; when one is given it must be 1 to 6 characters.
            RuleFor(viewModel => viewModel.RateCode).Length(1, 6).WithMessage(ValidationResources.StringLength)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.RateCode))
                .WithName("Rate Code");

            RuleFor(viewModel => viewModel.StateId).NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .WithName("State");

            // The two Must checks split the range so that each bound gets its own message. The
            // first passes whenever the date is on or before TodayDate, and the second whenever it
            // is on or after MinDate. A missing date passes both, leaving NotEmpty to report it. A
            // date earlier than MinDate passes the first check and fails only the second, so only
            // the lower-bound message appears.
            RuleFor(viewModel => viewModel.MedicaidDateOfBirth)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .Must((viewModel, dob) => !viewModel.MedicaidDateOfBirth.HasValue || (dob >= viewModel.MinDate && dob <= viewModel.TodayDate) || dob <= viewModel.TodayDate)
                .WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Medicaid Date of Birth", DateTime.Today.ToShortDateString())
                .Must((viewModel, dob) => !viewModel.MedicaidDateOfBirth.HasValue || (dob >= viewModel.MinDate && dob <= viewModel.TodayDate) || dob >= viewModel.MinDate)
                .WithMessage(ValidationResources.ValueLaterThanOrEqualTo, "Medicaid Date of Birth", LowCalendarBoundaryDate)
                .WithName("Medicaid Date of Birth");

            // This uses the same two-bound split as the date of birth, but the field is optional:
            // the When conditions skip both checks when no card filing date is set.
            RuleFor(viewModel => viewModel.CardFilingDate)
                .Must((viewModel, cardFilingDate) => !viewModel.CardFilingDate.HasValue || (cardFilingDate <= viewModel.TodayDate && cardFilingDate >= viewModel.MinDate) || cardFilingDate <= viewModel.TodayDate)
                .When(viewModel => viewModel.CardFilingDate.HasValue)
                .WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Card Filing Date", DateTime.Today.ToShortDateString())
                .Must((viewModel, cardFilingDate) => !viewModel.CardFilingDate.HasValue || (cardFilingDate <= viewModel.TodayDate && cardFilingDate >= viewModel.MinDate) || cardFilingDate >= viewModel.MinDate)
                .When(viewModel => viewModel.CardFilingDate.HasValue)
                .WithMessage(ValidationResources.ValueLaterThanOrEqualTo, "Card Filing Date", LowCalendarBoundaryDate)
                .WithName("Card Filing Date");

            // Custom registers ValidateEligibilities as a whole-object check that runs alongside
            // the property rules.
            this.Custom(ValidateEligibilities);
        }

        /// <summary>
        /// Returning null means no failure. A failure is keyed by the view model's
        /// EntityErrorIdentifier rather than by a property, and both a null and an empty
        /// eligibility list produce it.
        /// </summary>
        private static ValidationFailure ValidateEligibilities(MedicaidEditViewModel viewModel)
        {
            if (viewModel.Eligibilities == null || viewModel.Eligibilities.Count <= 0)
                return new FluentValidation.Results.ValidationFailure(viewModel.EntityErrorIdentifier, "Medicaid must have at least one eligibility");

            return null;
        }

        /// <summary>
        /// Adds rules to this instance, so it must be called before validating. Calling it again
        /// registers the same rules again and repeats their messages.
        /// </summary>
        public void AddRequiredRules(IEnumerable<MandatoryFieldsSite> mandatoryFields)
        {
            // Flattens each site's RequiredFieldName entries into one sequence and keeps only the
            // entries marked Required.
            var enabledFieldsInfo = mandatoryFields.SelectMany(mandatoryField => mandatoryField.RequiredFieldName, (mandatoryField, fieldName) => new { mandatoryField, fieldName })
                .Where(c => c.fieldName.Required)
                .Select(c => c.fieldName);

            foreach (var item in enabledFieldsInfo)
            {
                // Matching is exact and case-sensitive on these upper-case names; any other field
                // name adds no rule.
                switch (item.RequiredField)
                {
                    case ("POLICY HOLDER"):
                        RuleFor(viewModel => viewModel.SelectedInsurer).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Policy Holder");
                        break;
                    case ("RELATIONSHIP TO INSURED"):
                        RuleFor(viewModel => viewModel.RelationshipToInsuredId).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Relationship To Insured");
                        break;
                    case ("MEDICAID DATE OF BIRTH"):
                        RuleFor(viewModel => viewModel.MedicaidDateOfBirth).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Medicaid Date of Birth");
                        break;
                    case ("GROUP NAME"):
                        RuleFor(viewModel => viewModel.SelectedGroupInsurance).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Group Name");
                        break;
                }
            }
        }
    }
}
