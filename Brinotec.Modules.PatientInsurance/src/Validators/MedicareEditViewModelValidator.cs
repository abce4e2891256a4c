#region Namespaces

using System;
using System.Collections.Generic;
using FluentValidation;
using System.Linq;
using FluentValidation.Results;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Client.Infrastructure.ViewModel;

#endregion //Namespaces

namespace Brinotec.Modules.PatientInsurance.Validators
{
    /// <summary>
    /// Custom validator class for the MedicareEditViewModel
    /// </summary>
    public class MedicareEditViewModelValidator : AbstractValidator<MedicareEditViewModel>
    {
        /// <summary>
        /// Represents the Custom validator class for the "MedicareEditViewModel" class.
        /// Since this class doesn't inherit from the "BaseValidator" to meet some custom validation rules,
        /// we need to write down all the standard rules that already exist in the "BaseValidator".
        /// In this class you'll find other custom validation rules that are not part of the original "BaseValidator".
        /// </summary>
        public MedicareEditViewModelValidator()
        {
            #region Validation Rules - Required Field

            //Suffix
            RuleFor(viewModel => viewModel.SuffixId)
                .NotEmpty()
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MedicareNumber))
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MedicareNumber))
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Suffix");

            // Number
            RuleFor(viewModel => viewModel.MedicareNumber)
                .Length(9)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MedicareNumber))
                .WithMessage(ValidationResources.StringLength)
                .Matches("^[0-9]*$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MedicareNumber))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Medicare HICN Number", "a 9 digit numeric value (ex. 123456789)")
                .WithName("Medicare HICN Number");

            // MBI Number
            RuleFor(viewModel => viewModel.MbiNumber)
                .Length(11)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MbiNumber))
                .WithMessage(ValidationResources.StringLength)
                .Matches("^[1-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][ACDEFGHJKMNPQRTUVWXY][0-9][0-9]$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MbiNumber))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Medicare MBI Number", "a 11 character alpha numeric MBI number")
                .WithName("Medicare MBI Number");

            // Name
            RuleFor(viewModel => viewModel.MedicareName)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Medicare Name");

            //Name
            RuleFor(viewModel => viewModel.MedicareName)
                .Matches("^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}\\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MedicareName))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Medicare Name", "LAST,FIRST")
                .WithName("Medicare Name");

            //Primary Care Provider
            RuleFor(viewModel => viewModel.PrimaryCareProvider)
                .Matches("^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}\\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.PrimaryCareProvider))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Primary Care Provider", "LAST,FIRST")
                .WithName("Primary Care Provider");

            //Release Date
            RuleFor(viewModel => viewModel.MedReleaseDate)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Med Release Date");
            #endregion //Validation Rules - Required Field

            // These checks run on the whole view model after the property rules above. Each
            // returns null to pass or a single failure.
            this.Custom(MbiOrHicn);
            this.Custom(ValidateEligibilities);
  
            this.Custom(ValidateStartAndEndDates);
            // Each date is checked against the view model's MinDate and TodayDate, and both bounds
            // are inclusive. Nullable dates that are empty pass; MedReleaseDate is not nullable
            // and is always checked.
            this.Custom(viewModel => NullableDateMinMax(viewModel.MedicareDateOfBirth, viewModel, "MedicareDateOfBirth", "Date of Birth"));
            this.Custom(viewModel => NullableDateMinMax(viewModel.DateMedicareCcWasObtained, viewModel, "DateMedicareCcWasObtained", "Date Card Copy Was Obtained"));
            this.Custom(viewModel => DateMinMax(viewModel.MedReleaseDate, viewModel, "MedReleaseDate", "Medicare Release Date"));
            this.Custom(viewModel => NullableDateMinMax(viewModel.MgrSigObtained, viewModel, "MgrSigObtained", "IMP MSG FORM SIGN OBTAINED"));
        }

        /// <summary>
        /// The validation rule "MbiOrHicn" Custom Method for the MedicareEditViewModel.
        /// </summary>
        /// <param name="viewModel">MedicareEditViewModel</param>
        /// <returns>ValidationFailure error message related to issues associated with the MbiOrHicn</returns>
        static ValidationFailure MbiOrHicn(MedicareEditViewModel viewModel)
        {
            // At least one of the two numbers is needed. Their formats are checked by the HICN and
            // MBI rules above, which skip empty values.
            if (string.IsNullOrEmpty(viewModel.MedicareNumber) && string.IsNullOrEmpty(viewModel.MbiNumber) )
            {
                // Keyed to EntityErrorIdentifier rather than a property name, so the message
                // applies to the entry as a whole.
                return new ValidationFailure(viewModel.EntityErrorIdentifier, "Medicare must have either HICN or MBI Number");
            }
            return null;
        }

        /// <summary>
        /// The validation rule "Eligibilities" Custom Method for the MedicareEditViewModel.
        /// </summary>
        /// <param name="viewModel">MedicareEditViewModel</param>
        /// <returns>ValidationFailure error message related to issues associated with the Eligibilities</returns>
        static ValidationFailure ValidateEligibilities(MedicareEditViewModel viewModel)
        {
            // Set when at least one eligibility has coverage type "A" or "B". The comparison is
            // exact and case-sensitive, so "a" or "b" do not count.
            var validatedA = false;
            if (viewModel.Eligibilities != null)
            {
                foreach (var o in viewModel.Eligibilities)
                {
                    if (o.CoverageType == "A" || o.CoverageType == "B")
                    {
                        validatedA = true;
                    }
                }
            }
          

            // The empty check comes before the Part A or B check. An empty list therefore reports
            // the missing eligibility rather than the missing Part A or B.
            if (viewModel.Eligibilities == null || viewModel.Eligibilities.Count <= 0)
            {
                return new ValidationFailure(viewModel.EntityErrorIdentifier, "Medicare must have at least one eligibility");
            }


            // Reached only when the list has at least one item, since an empty or null list has
            // already returned. Any single "A" or "B" entry passes, so a list holding only other
            // coverage types fails here.
            if (viewModel.Eligibilities != null || viewModel.Eligibilities.Count > 0)
            {
                if (!validatedA)
                {
                    return new ValidationFailure(viewModel.EntityErrorIdentifier, "PATIENT MUST HAVE MEDICARE PART A OR B BEFORE BEING ELIGIBLE FOR PART D!");
                }
                
            }
            return null;
        }


        /// <summary>
        /// The validation rule "StartEndDate" Custom Method for the MedicareEditViewModel.
        /// </summary>
        /// <param name="viewModel">MedicareEditViewModel</param>
        /// <returns>ValidationFailure error message related to issues associated with the StartEndDate</returns>
        static ValidationFailure ValidateStartAndEndDates(MedicareEditViewModel viewModel)
        {
            return null;
        }

        /// <summary>
        /// Represents a method to check each individual property that has the custom Min/Max date validation rule for a nullable date field.
        /// </summary>
        /// <param name="date">A nullable date property</param>
        /// <param name="viewModel">MedicareEditViewModel</param>
        /// <param name="propertyName">Property name</param>
        /// <param name="displayName">A custom Property name</param>
        /// <returns>Returns null when validation succeeds</returns>
        private static ValidationFailure NullableDateMinMax(DateTime? date, MedicareEditViewModel viewModel, string propertyName, string displayName = null)
        {
            // An empty date passes here. Whether the field is required is left to the
            // required-field rules.
            if (!date.HasValue)
            {
                return null;
            }

            // MinDate is an allowed value; only dates strictly before it fail.
            if (date < viewModel.MinDate)
            {
                // The message shows the bound in short date format ("{0:d}") and uses the display
                // name when one is given, otherwise the property name.
                return new ValidationFailure(propertyName, String.Format(ValidationResources.ValueLaterThanOrEqualTo, displayName ?? propertyName,
                    String.Format("{0:d}", viewModel.MinDate)));
            }

            // The range is inclusive up to TodayDate, so a date equal to it passes. If TodayDate
            // includes a time of day, a later time on the same day fails.
            if (date > viewModel.TodayDate)
            {
                return new ValidationFailure(propertyName, String.Format(ValidationResources.ValueEarlierThanOrEqualTo, displayName ?? propertyName,
                    String.Format("{0:d}", viewModel.TodayDate)));
            }

            return null;
        }

        /// <summary>
        /// Represents a method to check each individual property that has the custom Min/Max date validation rule for a date field.
        /// </summary>
        /// <param name="date">A date property</param>
        /// <param name="viewModel">MedicareEditViewModel</param>
        /// <param name="propertyName">Property name</param>
        /// <param name="displayName">A custom Property name</param>
        /// <returns>Returns null when validation succeeds</returns>
        private static ValidationFailure DateMinMax(DateTime date, MedicareEditViewModel viewModel, string propertyName, string displayName = null)
        {
            // Same inclusive range as NullableDateMinMax, but with no empty-value exit. A default
            // DateTime is earlier than any later MinDate and fails this check.
            if (date < viewModel.MinDate)
            {
                return new ValidationFailure(propertyName, String.Format(ValidationResources.ValueLaterThanOrEqualTo, displayName ?? propertyName,
                        String.Format("{0:d}", viewModel.MinDate)));
            }

            if (date > viewModel.TodayDate)
            {
                return new ValidationFailure(propertyName, String.Format(ValidationResources.ValueEarlierThanOrEqualTo, displayName ?? propertyName,
                        String.Format("{0:d}", viewModel.TodayDate)));
            }

            return null;
        }

        /// <summary>
        /// Add client validation rules for the required fields if the values are 'True'.
        /// </summary>
        /// <param name="mandatoryFields">Required fields</param>
        public void AddRequiredRules(IEnumerable<MandatoryFieldsSite> mandatoryFields)
        {
            // Flattens every site's required-field entries and keeps only those marked Required.
            // Entries from several sites can repeat the same field name.
            var visibleMandatoryFields = from mandatoryField in mandatoryFields
                                         from fieldName in mandatoryField.RequiredFieldName
                                         where fieldName.Required
                                         select fieldName;

            foreach (var fieldName in visibleMandatoryFields)
            {
                // Only "MEDICARE DATE OF BIRTH" adds a rule, and the match is exact and
                // case-sensitive. Other required field names are ignored.
                switch (fieldName.RequiredField)
                {
                    case "MEDICARE DATE OF BIRTH":
                        // Each call adds another rule. Calling this method more than once, or
                        // having the name appear twice in the list, reports the required-field
                        // message more than once.
                        RuleFor(viewModel => viewModel.MedicareDateOfBirth)
                            .NotEmpty()
                            .WithMessage(ValidationResources.RequiredField)
                            .NotNull()
                            .WithMessage(ValidationResources.RequiredField)
                            .WithName("Medicare Date of Birth");
                        break;

                }
            }
        }
    }
}
