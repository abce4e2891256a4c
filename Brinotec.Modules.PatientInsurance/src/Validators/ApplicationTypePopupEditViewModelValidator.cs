/*
 * Validates the application type edit popup with FluentValidation: ApplicationType must be present
 * and 3 to 30 characters long, and each failure uses a shared resource message under the display
 * name "Application Type".
 */
using System;
using FluentValidation;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class ApplicationTypePopupEditViewModelValidator : AbstractValidator<ApplicationTypePopupEditViewModel>
    {
        public ApplicationTypePopupEditViewModelValidator()
        {
            // Both the null and empty checks report RequiredField. The length bounds are
            // inclusive, so "AB" fails with the range message and a 30-character value passes.
            RuleFor(viewModel => viewModel.ApplicationType)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .Length(3, 30)
                .WithMessage(ValidationResources.RequiredStringRange)
                .WithName("Application Type");
        }
    }
}
