/*
 * Checks a resource sequence edit form with FluentValidation: the constructor registers all the
 * rules, one set on the effective date of priority and one on the category. Each rule attaches a
 * display name and a message from ValidationResources to every check.
 */
using System;
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    public class ResourceSequenceEditViewModelValidator : AbstractValidator<ResourceSequenceEditViewModel>
    {
        #region Constructors

        /// <summary>
        /// The upper date bound is today plus two years, worked out once when the validator is
        /// built, and the message shows the same bound. For example, a validator built on day D
        /// accepts D plus two years and rejects the day after that. An instance kept past midnight
        /// still uses the bound from the day it was built.
        /// </summary>
        public ResourceSequenceEditViewModelValidator()
        {
            // Effective date of priority
            RuleFor(viewModel => viewModel.EffectiveDateOfPriority)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .GreaterThan(new DateTime(1870, 12, 31))
                .WithMessage(ValidationResources.ValueLaterThan, "Effective Date Of Priority", "12/31/1870")
                .LessThanOrEqualTo(DateTime.Today.AddYears(2))
                .WithMessage(ValidationResources.ValueEarlierThan, "Effective Date Of Priority", DateTime.Today.AddYears(2).ToShortDateString())
                .WithName("Effective Date Of Priority")
                ;

            // Category is required
            RuleFor(viewModel => viewModel.CategoryId)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Category");

        }

        #endregion

    }
}
