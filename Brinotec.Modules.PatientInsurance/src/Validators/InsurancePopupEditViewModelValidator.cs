/*
 * Declares the validation rules for the insurance edit popup's view model: Name, status and
 * insurer type are required, and every other text field is length-checked only when it is filled
 * in. All rules are registered in the constructor, so each validation run applies the full set.
 */
using FluentValidation;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Validators
{
	public class InsurancePopupEditViewModelValidator : AbstractValidator<InsurancePopupEditViewModel>
	{
		public InsurancePopupEditViewModelValidator()
		{
			// Name must be non-blank and 3 to 30 characters inclusive; a two-letter name such as
			// "AB" fails only the Length check and reports RequiredStringRange.
			RuleFor( viewModel => viewModel.Name )
				.NotEmpty()
				.WithMessage( ValidationResources.RequiredField )
				.NotNull()
				.WithMessage( ValidationResources.RequiredField )
				.Length( 3, 30 )
				.WithMessage( ValidationResources.RequiredStringRange )
				.WithName("Name");

			// NotEmpty also rejects the default value of the property's type, so a default-valued
			// status fails even when it is not null.
			RuleFor( viewModel => viewModel.StatusId )
				.NotNull()
				.WithMessage( ValidationResources.RequiredField )
				.NotEmpty()
				.WithMessage( ValidationResources.RequiredField )
				.WithName("Status");
			RuleFor(viewModel => viewModel.TypeOfInsurerId)
				.NotNull()
				.WithMessage(ValidationResources.RequiredField)
				.NotEmpty()
				.WithMessage(ValidationResources.RequiredField)
				.WithName("Type of Insurer");

			// The When guard skips the Length check for null or empty values, so a blank Street
			// passes while "ab" fails; WithName sets the name reported for failures.
			RuleFor( viewModel => viewModel.Street ).Length( 3, 30 ).When( viewModel => !string.IsNullOrEmpty(viewModel.Street) ).WithMessage( ValidationResources.StringRange ).WithName("Street");
			RuleFor( viewModel => viewModel.City ).Length( 3, 15 ).When( viewModel => !string.IsNullOrEmpty(viewModel.City) ).WithMessage( ValidationResources.StringRange ).WithName("City");
			// Zip needs 5 to 10 characters once filled in: "123" fails and "12345" passes.
			RuleFor( viewModel => viewModel.Zip ).Length( 5, 10 ).When( viewModel => !string.IsNullOrEmpty(viewModel.Zip) ).WithMessage( ValidationResources.StringRange ).WithName("Zip Code");
			RuleFor( viewModel => viewModel.Phone ).Length( 8, 13 ).When( viewModel => !string.IsNullOrEmpty(viewModel.Phone) ).WithMessage( ValidationResources.StringRange ).WithName("Phone");
			RuleFor( viewModel => viewModel.ContactPerson ).Length( 3, 30 ).When( viewModel => !string.IsNullOrEmpty(viewModel.ContactPerson) ).WithMessage( ValidationResources.StringRange ).WithName("Contact Person");
			RuleFor( viewModel => viewModel.LongName ).Length( 3, 55 ).When( viewModel => !string.IsNullOrEmpty(viewModel.LongName) ).WithMessage( ValidationResources.StringRange ).WithName("Long Name");
				
			// The billing address fields use the same limits as the main address but are validated
			// independently of Street, City and Zip.
			RuleFor( viewModel => viewModel.BillingOffice ).Length( 3, 30 ).When( viewModel => !string.IsNullOrEmpty(viewModel.BillingOffice) ).WithMessage( ValidationResources.StringRange ).WithName("Billing Office");
			RuleFor( viewModel => viewModel.BillingStreet ).Length( 3, 30 ).When( viewModel => !string.IsNullOrEmpty(viewModel.BillingStreet) ).WithMessage( ValidationResources.StringRange ).WithName("Billing Street");
			RuleFor( viewModel => viewModel.BillingCity ).Length( 3, 15 ).When( viewModel => !string.IsNullOrEmpty(viewModel.BillingCity) ).WithMessage( ValidationResources.StringRange ).WithName("Billing City");
			RuleFor( viewModel => viewModel.BillingZip ).Length( 5, 10 ).When( viewModel => !string.IsNullOrEmpty(viewModel.BillingZip) ).WithMessage( ValidationResources.StringRange ).WithName("Billing Zip Code");
		}
	}
}
