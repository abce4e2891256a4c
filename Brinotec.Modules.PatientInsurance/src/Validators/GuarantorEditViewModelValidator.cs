/*
 * Checks a guarantor edit form with FluentValidation: a fixed set of rules built in the
 * constructor covers the policy number, the reference number, the date of birth and the
 * eligibility list. AddRequiredRules then adds NotEmpty rules for whichever fields the site
 * settings mark as required. It adds to the same rule set, so it must be called before validation
 * for those rules to take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FluentValidation;
using FluentValidation.Results;

using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class GuarantorEditViewModelValidator : AbstractValidator<GuarantorEditViewModel>
    {
        public GuarantorEditViewModelValidator()
        {
            // A policy number of 3 to 30 characters, both bounds inclusive, is accepted; null or
            // empty input fails with the required-field message.
            RuleFor(viewModel => viewModel.PoNumber)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .Length(3, 30)
                .WithMessage(ValidationResources.StringRange)
                .WithName("Policy Number");

            // The reference number is optional here, and only a non-empty value is length-checked.
            // It becomes mandatory only through AddRequiredRules.
            RuleFor(viewModel => viewModel.ReferenceNumber)
                .Length(3, 30)
                .When(viewModel => !String.IsNullOrEmpty(viewModel.ReferenceNumber))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Reference Number");

            // The upper bound comes from MinDateValue and the lower bound from MaxDateValue on the
            // view model. The message arguments are computed once, in the constructor, from
            // today's date and the date 150 years earlier.
            RuleFor(viewModel => viewModel.DateOfBirth)
                .LessThanOrEqualTo(viewModel => viewModel.MinDateValue)
                .WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Date of Birth", string.Format("{0:d}", DateTime.Today))
                .GreaterThanOrEqualTo(viewModel => viewModel.MaxDateValue)
                .WithMessage(ValidationResources.ValueLaterThanOrEqualTo, "Date of Birth", string.Format("{0:d}", DateTime.Today.AddYears(-150)))
                .WithName("Date of Birth");

            this.Custom(ValidateEligibilities);
        }

        /// <summary>
        /// Returning null means the check passed. A null or empty eligibility list yields a single
        /// failure recorded under the view model's EntityErrorIdentifier rather than under a
        /// property name.
        /// </summary>
        private static ValidationFailure ValidateEligibilities(GuarantorEditViewModel viewModel)
        {
            if(viewModel.Eligibilities == null || viewModel.Eligibilities.Count <= 0)
            {
                return new ValidationFailure(viewModel.EntityErrorIdentifier, "Guarantor must have at least one eligibility");
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Flattens every site's RequiredFieldName entries, keeps those flagged Required and
        /// matches their RequiredField text exactly, so case and spacing matter. A name listed
        /// twice adds the same rule twice.
        /// </summary>
        public void AddRequiredRules(IEnumerable<MandatoryFieldsSite> mandatoryFields)
        {
            var requiredRules = from mandatoryField in mandatoryFields
                                from fieldName in mandatoryField.RequiredFieldName
                                where fieldName.Required
                                select fieldName;

            foreach (var requiredRule in requiredRules)
            {
                switch (requiredRule.RequiredField)
                {
                    // One setting covers two fields: an existing guarantor must have
                    // GuarantorInsurer set, while a new one (IsNewGuarantor) must have a Name
                    // instead.
                    case "GUARANTOR":
                        RuleFor(viewModel => viewModel.GuarantorInsurer)
                            .NotEmpty()
                            .When(viewModel => !viewModel.IsNewGuarantor)
                            .WithMessage(ValidationResources.RequiredField)
                            .WithName("Guarantor");

                        RuleFor(viewModel => viewModel.Name)
                            .NotEmpty()
                            .When(viewModel => viewModel.IsNewGuarantor)
                            .WithMessage(ValidationResources.RequiredField)
                            .WithName("Name");

                        break;

                    case "REFERENCE NUMBER":
                        RuleFor(viewModel => viewModel.ReferenceNumber)
                            .NotEmpty()
                            .WithMessage(ValidationResources.RequiredField)
                            .WithName("Reference Number");

                        break;


                    case "DATE OF BIRTH":
                        RuleFor(viewModel => viewModel.DateOfBirth)
                            .NotEmpty()
                            .WithMessage(ValidationResources.RequiredField)
                            .WithName("Date of Birth");

                        break;

                    case "GENDER":
                        RuleFor(viewModel => viewModel.GenderId)
                            .NotEmpty()
                            .WithMessage(ValidationResources.RequiredField)
                            .WithName("Gender");
                        break;

                    // EFFECTIVE DATE and any unrecognised field name add no rule.
                    case "EFFECTIVE DATE":
                        break;

                    default:
                        break;
                }
            }
        }
    }
}
