/*
 * Declares the validation rules for an emergency contact edit form. The name is required and must
 * fit a "last,first" pattern. Address, city, zip and phone fields are checked for length only when
 * they hold text, so blank values pass.
 */
namespace Brinotec.Modules.PatientProfile.Validators
{
	using Brinotec.Modules.PatientProfile.Resources;
	using FluentValidation;

	using Brinotec.Modules.PatientProfile.ViewModels;

	public class EmergencyContactEditViewModelValidator : AbstractValidator<EmergencyContactEditViewModel>
	{
		public EmergencyContactEditViewModelValidator()
		{
			// The pattern accepts "last,first", "last,first middle" or "last,first middle suffix".
			// The last-name part may contain spaces, apostrophes and hyphens, but no space may
			// follow the comma, so "ab,cd" passes and "ab, cd" fails. The two extra values fill
			// the message's placeholders.
			base.RuleFor<string>(viewModel => viewModel.Name).NotEmpty<EmergencyContactEditViewModel, string>().WithMessage(ValidationResources.RequiredField).Length<EmergencyContactEditViewModel>(3, 35).WithMessage(ValidationResources.RequiredStringRange).Matches<EmergencyContactEditViewModel>(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$").WithMessage(ValidationResources.MatchesValidationFormat, new object[] { "Name", "LASTNAME,FIRSTNAME" });
			// The When condition covers the Length check before it, so a null or empty address is
			// never reported.
			base.RuleFor<string>(viewModel => viewModel.StreetAddressLine1).Length<EmergencyContactEditViewModel>(3, 30).When<EmergencyContactEditViewModel, string>(viewModel => !string.IsNullOrEmpty(viewModel.StreetAddressLine1)).WithMessage(ValidationResources.StringRange).WithName<EmergencyContactEditViewModel, string>("Street Address");
			base.RuleFor<string>(viewModel => viewModel.City).Length<EmergencyContactEditViewModel>(3, 15).When<EmergencyContactEditViewModel, string>(viewModel => !string.IsNullOrEmpty(viewModel.City)).WithMessage(ValidationResources.StringRange);
			// Length(5) means exactly five characters, so "1234" or a nine-digit zip is rejected.
			base.RuleFor<string>(viewModel => viewModel.ZipCode).Length<EmergencyContactEditViewModel>(5).When<EmergencyContactEditViewModel, string>(viewModel => !string.IsNullOrEmpty(viewModel.ZipCode)).WithMessage(ValidationResources.StringLength).WithName<EmergencyContactEditViewModel, string>("Zip Code");
			base.RuleFor<string>(viewModel => viewModel.PhoneNumber).Length<EmergencyContactEditViewModel>(4, 20).When<EmergencyContactEditViewModel, string>(viewModel => !string.IsNullOrEmpty(viewModel.PhoneNumber)).WithMessage(ValidationResources.StringRange).WithName<EmergencyContactEditViewModel, string>("Phone Number");
			base.RuleFor<string>(viewModel => viewModel.WorkPhone).Length<EmergencyContactEditViewModel>(4, 20).When<EmergencyContactEditViewModel, string>(viewModel => !string.IsNullOrEmpty(viewModel.WorkPhone)).WithMessage(ValidationResources.StringRange).WithName<EmergencyContactEditViewModel, string>("Work Phone");
		}
	}
}
