/*
 * Declares the validation rules for editing an employer record. Only Name is required. Every other
 * field is an optional string whose length is checked only when it is non-empty, and WithName sets
 * the label shown in each error message.
 */
namespace Brinotec.Modules.PatientProfile.Validators
{
	using Brinotec.Modules.PatientProfile.Resources;
	using FluentValidation;

	using Brinotec.Modules.PatientProfile.ViewModels;

	public class EmployerMaintenanceItemEditViewModelValidator : AbstractValidator<EmployerMaintenanceItemEditViewModel>
	{
		public EmployerMaintenanceItemEditViewModelValidator()
		{
			// Name must be non-empty and 3 to 25 characters long. Unlike the emergency contact
			// name, no format pattern is applied.
			base.RuleFor<string>(viewModel => viewModel.Name).NotEmpty<EmployerMaintenanceItemEditViewModel, string>().WithMessage(ValidationResources.RequiredField).Length<EmployerMaintenanceItemEditViewModel>(3, 25).WithMessage(ValidationResources.StringRange).WithName<EmployerMaintenanceItemEditViewModel, string>("Name");
			// A one-character abbreviation fails, while an empty one skips the check.
			base.RuleFor<string>(viewModel => viewModel.Abbreviation).Length<EmployerMaintenanceItemEditViewModel>(2, 4).When<EmployerMaintenanceItemEditViewModel, string>(viewModel => !string.IsNullOrEmpty(viewModel.Abbreviation)).WithMessage(ValidationResources.StringRange).WithName<EmployerMaintenanceItemEditViewModel, string>("Abbreviation");
			base.RuleFor<string>(viewModel => viewModel.StreetAddress).Length<EmployerMaintenanceItemEditViewModel>(3, 40).When<EmployerMaintenanceItemEditViewModel, string>(viewModel => !string.IsNullOrEmpty(viewModel.StreetAddress)).WithMessage(ValidationResources.StringRange).WithName<EmployerMaintenanceItemEditViewModel, string>("Street Address");
			base.RuleFor<string>(viewModel => viewModel.StreetAddressLine2).Length<EmployerMaintenanceItemEditViewModel>(3, 40).When<EmployerMaintenanceItemEditViewModel, string>(viewModel => !string.IsNullOrEmpty(viewModel.StreetAddressLine2)).WithMessage(ValidationResources.StringRange).WithName<EmployerMaintenanceItemEditViewModel, string>("Street Address Line 2");
			// City is capped at 12 characters here, shorter than the 15 allowed for an emergency
			// contact's city.
			base.RuleFor<string>(viewModel => viewModel.City).Length<EmployerMaintenanceItemEditViewModel>(3, 12).When<EmployerMaintenanceItemEditViewModel, string>(viewModel => !string.IsNullOrEmpty(viewModel.City)).WithMessage(ValidationResources.StringRange).WithName<EmployerMaintenanceItemEditViewModel, string>("City");
			// The 5 to 10 range admits both "12345" and a hyphenated form such as "12345-6789",
			// which is exactly 10 characters.
			base.RuleFor<string>(viewModel => viewModel.Zip).Length<EmployerMaintenanceItemEditViewModel>(5, 10).When<EmployerMaintenanceItemEditViewModel, string>(viewModel => !string.IsNullOrEmpty(viewModel.Zip)).WithMessage(ValidationResources.StringRange).WithName<EmployerMaintenanceItemEditViewModel, string>("Zip Code");
			// Eight to thirteen characters are allowed, so "555-1234" (8) passes and "5551234" (7)
			// fails.
			base.RuleFor<string>(viewModel => viewModel.Phone).Length<EmployerMaintenanceItemEditViewModel>(8, 13).When<EmployerMaintenanceItemEditViewModel, string>(viewModel => !string.IsNullOrEmpty(viewModel.Phone)).WithMessage(ValidationResources.StringRange).WithName<EmployerMaintenanceItemEditViewModel, string>("Phone");
		}
	}
}
