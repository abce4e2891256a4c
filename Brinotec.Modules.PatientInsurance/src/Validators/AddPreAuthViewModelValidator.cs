/*
 * Validates the view model for adding a pre-authorization with FluentValidation. Patient,
 * insurance company, authorization type, status and number are required, and the encounter date
 * must fall after a fixed early date. Service category is optional. Every failure message comes
 * from ValidationResources, and WithName sets the field label that FluentValidation puts into
 * those messages. Rules are registered once in the constructor and run each time the validator is
 * invoked.
 */
using System;

using FluentValidation;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    /// <summary>
    /// The When on Service Category guards only the Length check before it, so an empty value is
    /// skipped while a non-empty one must hold 3 to 30 characters: "" passes, "ab" fails with
    /// StringRange, and "abc" passes. Authorization Number has no such guard, so "" fails both
    /// NotEmpty and Length. Under the default cascade mode, the checks in one chain keep running
    /// after a failure, so one field can report more than one message.
    /// </summary>
    public class AddPreAuthViewModelValidator : AbstractValidator<AddPreAuthViewModel>
    {
        /// <summary>
        /// The encounter date has a lower bound of 12/31/1870 but no upper bound, so future
        /// encounters pass. The date is built from its parts, so it does not depend on the current
        /// culture.
        /// </summary>
        public AddPreAuthViewModelValidator()
        {
            // Patient
            RuleFor(viewModel => viewModel.SelectedPatient).NotEmpty().WithMessage(ValidationResources.RequiredField).
                            WithName("Patient");

            // Encounter Date
            RuleFor(viewModel => viewModel.EncounterDate).NotNull().WithMessage(ValidationResources.RequiredField).GreaterThan(new DateTime(1870, 12, 31)).
                                                          WithMessage(ValidationResources.ValueLaterThan, "Encounter Date", "12/31/1870").
                                                          WithName("Encounter Date");

            // Insurance Company
            RuleFor(viewModel => viewModel.InsuranceCompany).NotEmpty().WithMessage(ValidationResources.RequiredField).
                                                             WithName("Insurance Company");

            // Authorization Type
            RuleFor(viewModel => viewModel.AuthorizationTypeId).NotNull().WithMessage(ValidationResources.RequiredField).
                                                            NotEmpty().WithMessage(ValidationResources.RequiredField).
                                                            WithName("Authorization Type");

            // Authorization Status
            RuleFor(viewModel => viewModel.AuthorizationStatusId).NotNull().WithMessage(ValidationResources.RequiredField).
                                                            NotEmpty().WithMessage(ValidationResources.RequiredField).
                                                            WithName("Authorization Status");

            // Authorization Number
            RuleFor(viewModel => viewModel.AuthorizationNumber).NotNull().WithMessage(ValidationResources.RequiredField).
                                                                NotEmpty().WithMessage(ValidationResources.RequiredField).
                                                                Length(3, 30).WithMessage(ValidationResources.RequiredStringLength).
                                                                WithName("Authorization Number");

            // Service Category
            RuleFor(viewModel => viewModel.ServiceCategory).Length(3, 30).When(viewModel => !String.IsNullOrEmpty(viewModel.ServiceCategory)).WithMessage(ValidationResources.StringRange).
                                                                    WithName("Service Category");
        }
    }
}
