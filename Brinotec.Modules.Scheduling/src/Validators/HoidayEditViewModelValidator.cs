/*
 * Requires a holiday name of 3 to 40 characters and a holiday date before a holiday edit passes.
 */
using FluentValidation;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.ViewModels;


namespace Brinotec.Modules.Scheduling.Validators
{
    public class HoidayEditViewModelValidator : AbstractValidator<SchedulingHolidayEditViewModel>
	{
		public HoidayEditViewModelValidator()
		{
            // The length rule has no message of its own, so it reports the library's default text
            // under the display name.
            RuleFor(viewModel => viewModel.HolidayName).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).Length(3, 40).WithName("Name of Holiday");
            RuleFor(viewModel => viewModel.HolidayDate).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Date of Holiday");
        }
	}
}
