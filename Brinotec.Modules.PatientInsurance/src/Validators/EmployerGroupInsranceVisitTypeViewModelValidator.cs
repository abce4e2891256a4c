/*
 * Validates one visit-type row of an employer group insurance model. A visit type must always be
 * chosen. A visit-specific group number is required only when the model says group numbers vary by
 * visit type.
 */
using System;
using FluentValidation;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class EmployerGroupInsranceVisitTypeViewModelValidator
        : AbstractValidator<EmployerGroupInsuranceVisitTypeViewModel>
    {
        public EmployerGroupInsranceVisitTypeViewModelValidator()
        {
            RuleFor(viewModel => viewModel.VisitTypeId)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField).WithName("Visit Type");

            // With GroupNumbersVaryByVisitType false no check runs and any value, null included,
            // passes; when true, "AB" fails the length check and "ABC" passes.
            RuleFor(viewModel => viewModel.VisitTypeGroupNumber)
                    .NotNull().When(viewModel => viewModel.GroupNumbersVaryByVisitType).WithMessage(ValidationResources.RequiredField)
                    .NotEmpty().When(viewModel => viewModel.GroupNumbersVaryByVisitType).WithMessage(ValidationResources.RequiredField)
                    .Length(3, 17).When(viewModel => viewModel.GroupNumbersVaryByVisitType).WithMessage(ValidationResources.RequiredStringRange)
                    .WithName("Group Number(Visit Specific)");
        }
    }

}
