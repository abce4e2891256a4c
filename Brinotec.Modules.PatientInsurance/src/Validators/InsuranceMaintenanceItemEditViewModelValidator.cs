/*
 * Defines FluentValidation rules for the insurance edit view model, all set up in the constructor.
 * Name, status and insurer type are required, while the address, contact, long name and billing
 * fields are optional but must fit a length range once filled in. Each failure carries a
 * ValidationResources message and the display name given by WithName.
 */
using System;
using FluentValidation;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class InsuranceMaintenanceItemEditViewModelValidator :AbstractValidator<InsuranceMaintenanceItemEditViewModel>
    {
        public InsuranceMaintenanceItemEditViewModelValidator()
        {
            // NotEmpty already fails on null, empty or whitespace-only text, so NotNull can only
            // fail when NotEmpty does too; Length then demands 3 to 30 characters.
            RuleFor(viewModel => viewModel.Name)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .Length(3, 30).WithMessage(ValidationResources.RequiredStringRange)
                .WithName("Name");

            // If the id is numeric, NotEmpty also fails on its default value, so an id of 0 counts
            // as missing.
            RuleFor(viewModel => viewModel.StatusId)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .WithName("Status");

            RuleFor(viewModel => viewModel.InsurerTypeId)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .WithName("Type of Insurer");

            // The When guard skips the length check for null or empty text, so a blank street
            // passes, "ab" fails and "  " (two spaces) also fails, since it is not empty.
            RuleFor(viewModel => viewModel.Street)
                .Length(3, 30).WithMessage(ValidationResources.StringRange).When(viewModel => !String.IsNullOrEmpty(viewModel.Street))
                .WithName("Street");

            // City and billing city allow at most 15 characters, fewer than the street fields.
            RuleFor(viewModel => viewModel.City)
                .Length(3, 15).WithMessage(ValidationResources.StringRange).When(viewModel => !String.IsNullOrEmpty(viewModel.City))
                .WithName("City");

            // Only the character count is checked, so "1234a" passes as a zip code.
            RuleFor(viewModel => viewModel.Zip)
                .Length(5, 10).WithMessage(ValidationResources.StringRange).When(viewModel => !String.IsNullOrEmpty(viewModel.Zip))
                .WithName("Zip Code");

            // Any characters count toward the 8 to 13 limit, including spaces and dashes.
            RuleFor(viewModel => viewModel.Phone)
                .Length(8, 13).WithMessage(ValidationResources.StringRange).When(viewModel => !String.IsNullOrEmpty(viewModel.Phone))
                .WithName("Phone");

            RuleFor(viewModel => viewModel.ContactPerson)
                .Length(3, 30).WithMessage(ValidationResources.StringRange).When(viewModel => !String.IsNullOrEmpty(viewModel.ContactPerson))
                .WithName("Contact Person");

            // The long name allows up to 55 characters, the widest range here.
            RuleFor(viewModel => viewModel.LongName)
                .Length(3, 55).WithMessage(ValidationResources.StringRange).When(viewModel => !String.IsNullOrEmpty(viewModel.LongName))
                .WithName("Long Name");

            RuleFor(viewModel => viewModel.BillingOffice)
                .Length(3, 30).WithMessage(ValidationResources.StringRange).When(viewModel => !String.IsNullOrEmpty(viewModel.BillingOffice))
                .WithName("Billing Office");

            // The billing rules repeat the ranges of their matching address fields.
            RuleFor(viewModel => viewModel.BillingStreet)
                .Length(3, 30).WithMessage(ValidationResources.StringRange).When(viewModel => !String.IsNullOrEmpty(viewModel.BillingStreet))
                .WithName("Billing Street");

            RuleFor(viewModel => viewModel.BillingCity)
                .Length(3, 15).WithMessage(ValidationResources.StringRange).When(viewModel => !String.IsNullOrEmpty(viewModel.BillingCity))
                .WithName("Billing City");

            RuleFor(viewModel => viewModel.BillingZip)
                .Length(5, 10).WithMessage(ValidationResources.StringRange).When(viewModel => !String.IsNullOrEmpty(viewModel.BillingZip))
                .WithName("Billing Zip Code");
        }
    }
}
