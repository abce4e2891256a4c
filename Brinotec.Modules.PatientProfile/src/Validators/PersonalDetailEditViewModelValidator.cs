/*
 * Validates a patient's personal-detail edit form with FluentValidation, combining declarative
 * property rules with custom whole-model checks for race and ethnicity. The constructor registers
 * the baseline rules, and AddRequiredRules can later register further race and ethnicity checks
 * from site mandatory-field settings, adding to the existing rules rather than replacing them. The
 * custom checks return null for success and report failures under the model's
 * EntityErrorIdentifier, so those messages are keyed to that identifier rather than to a property
 * name.
 */
namespace Brinotec.Modules.PatientProfile.Validators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FluentValidation;
    using FluentValidation.Results;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientProfile.ViewModels;
    using Resources;

    public class PersonalDetailEditViewModelValidator : AbstractValidator<PersonalDetailEditViewModel>
    {
        public PersonalDetailEditViewModelValidator()
        {
            // Together with the ReasonForNoSsnId rule below, this means at least one of SSN or a
            // reason must be supplied; either one satisfies both rules.
            this.RuleFor(viewModel => viewModel.SSN)
                .NotEmpty()
                .When(viewModel => string.IsNullOrEmpty(viewModel.ReasonForNoSsnId))
                .WithMessage(ValidationResources.ConditionalRequiredField, "SSN", "Reason for no SSN")
                .WithName("Social Security Number");

            // Three alternatives are accepted. The first is nine digits with optional space or
            // hyphen separators, not starting with 666 and with a first digit from 0 to 8. The
            // second is nine digits with any first digit, followed by a trailing P. The third is a
            // lone P. For example, "123-45-6789" passes, while "900123456" fails because its
            // leading 9 is allowed only with the P suffix. The format check runs only when
            // SocialSecurityNumber is non-empty.
            this.RuleFor(viewModel => viewModel.SSN)
                .Matches(@"^(?!666)([0-8]\d{2})([ -]?)\d\d([ -]?)\d{4}$" + "|^([0-9]\\d{2})([ -]?)\\d\\d([ -]?)\\d{4}P$" + "|^P$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.SocialSecurityNumber))
                .WithMessage(
                    ValidationResources.MatchesValidationFormat, 
                    "SSN", 
                    "a 9 digit numeric value (123-45-6789)")
                .WithName("Social Security Number");

            this.RuleFor(viewModel => viewModel.ReasonForNoSsnId)
                .NotEmpty()
                .When(viewModel => string.IsNullOrWhiteSpace(viewModel.SSN))
                .WithMessage(ValidationResources.ConditionalRequiredField, "Reason for no SSN", "SSN")
                .WithName("Reason For No SSN");

            // The rule runs on PatientsDateOfBirth, but both range checks read DateOfBirth.
            this.RuleFor(vm => vm.PatientsDateOfBirth)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .Must((vm, dob) => vm.DateOfBirth > new DateTime(1870, 12, 31))
                .WithMessage(ValidationResources.DateRangeLessToday, "Date of Birth", "12/31/1870")
                .Must((vm, dob) => vm.DateOfBirth <= DateTime.Today)
                .WithMessage(ValidationResources.DateRangeLessToday, "Date of Birth", DateTime.Today)
                .WithName("Date of Birth");

            this.RuleFor(viewModel => viewModel.SexId)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Birth Sex");

            // Blank cities skip the check, but a one-character value such as "A" fails the 2–20
            // length range.
            this.RuleFor(viewModel => viewModel.BirthCity)
                .Length(2, 20)
                .When(viewModel => !string.IsNullOrWhiteSpace(viewModel.BirthCity))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Birth City");

            this.RuleFor(viewModel => viewModel.EligibilityStatusId)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Eligibility Status");

            this.RuleFor(viewModel => viewModel.BeneficiaryId)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Beneficiary");

            // Employment status is required only when an employer object is present on the model.
            this.RuleFor(viewModel => viewModel.EmploymentStatusId)
                .NotEmpty()
                .When(viewModel => viewModel.PatientEmployer != null)
                .WithMessage(ValidationResources.DoubleRequiredField, "Employment Status", "Patient Employer")
                .WithName("Employment Status");

            this.RuleFor(viewModel => viewModel.SelectedRaceList)
                .NotEmpty()
                .NotNull()
                .When(vm => vm.IsRaceRequired)
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Race");

            // Custom rules are whole-model checks: a returned ValidationFailure is added to the
            // result, and null adds nothing.
            this.Custom(ValidateRaceInfo);
            this.Custom(ValidateRaceEntityErrorInfo);

            this.RuleFor(viewModel => viewModel.SelectedEthnicityList)
                .NotEmpty()
                .NotNull()
                .When(vm => vm.IsEthnicityRequired)
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Ethnicity");

            this.Custom(ValidateEthnicityInfo);
            this.Custom(ValidateEthnicityEntityErrorInfo);
        }

        /// <summary>
        /// Fails only when race is required and no selected entry has a non-null RaceId, including
        /// a null or empty list.
        /// </summary>
        private static ValidationFailure ValidateRaceInfo(PersonalDetailEditViewModel viewModel)
        {
            if (!viewModel.IsRaceRequired)
            {
                return null;
            }

            if (viewModel.SelectedRaceList == null
                || viewModel.SelectedRaceList.Count <= 0
                || viewModel.SelectedRaceList.Count(x => x.RaceId != null) <= 0)
            {
                return new ValidationFailure(
                  viewModel.EntityErrorIdentifier, "Race is a required field.");
            }

            return null;
        }

        /// <summary>
        /// This check is not gated by IsEthnicityRequired. A null or empty list passes, and it
        /// fails only when entries exist but every EthnicityId is null or empty.
        /// </summary>
        private static ValidationFailure ValidateEthnicityInfo(PersonalDetailEditViewModel viewModel)
        {
            if (viewModel.SelectedEthnicityList == null || viewModel.SelectedEthnicityList.Count <= 0)
            {
                return null;
            }

            if (viewModel.SelectedEthnicityList.All(x => string.IsNullOrEmpty(x.EthnicityId)))
            {
                return new ValidationFailure(
                     viewModel.EntityErrorIdentifier, "Ethnicity is a required field.");
            }

            return null;
        }

        /// <summary>
        /// Surfaces an externally prepared EntityError message when DisplayRaceError is set. The
        /// ethnicity variant below does the same with DisplayEthnicityError.
        /// </summary>
        private static ValidationFailure ValidateRaceEntityErrorInfo(PersonalDetailEditViewModel viewModel)
        {
            if (viewModel.DisplayRaceError)
            {
                return new ValidationFailure(
                  viewModel.EntityErrorIdentifier, viewModel.EntityError);
            }

            return null;
        }

        private static ValidationFailure ValidateEthnicityEntityErrorInfo(PersonalDetailEditViewModel viewModel)
        {
            if (viewModel.DisplayEthnicityError)
            {
                return new ValidationFailure(
                  viewModel.EntityErrorIdentifier, viewModel.EntityError);
            }

            return null;
        }

        public void AddRequiredRules(IEnumerable<MandatoryFieldsSite> mandatoryFields)
        {
            // Flattens every site's RequiredFieldName entries, keeps those marked Required with a
            // non-blank name, and normalizes them, so " race " becomes "RACE". The query is
            // deferred and is evaluated only by the loop below.
            var requiredFields =
                mandatoryFields.SelectMany(mandatoryField => mandatoryField.RequiredFieldName, (mandatoryField, fieldName) => new { mandatoryField, fieldName })
                    .Where(c => c.fieldName.Required && !string.IsNullOrWhiteSpace(c.fieldName.RequiredField)).Select(
                        c => c.fieldName.RequiredField.Trim().ToUpper());

            foreach (var fieldToValidate in requiredFields)
            {
                // Names that are not recognized are ignored. Each match registers its checks again
                // on top of those added in the constructor.
                switch (fieldToValidate)
                {
                    case "ETHNICITY INFORMATION":
                        this.Custom(ValidateEthnicityInfo);
                        this.Custom(ValidateEthnicityEntityErrorInfo);
                        break;
                    case "RACE":
                        // Only the race presence check is added here, and it still returns null
                        // unless IsRaceRequired is true.
                        this.Custom(ValidateRaceInfo);
                        break;
                }
            }
        }
    }
}
