/*
 * Applies the same insurance group rules as the maintenance edit validator, here to the popup edit
 * view model. Validators are built in the constructor and run on each Validate call.
 */
namespace Brinotec.Modules.PatientInsurance.Validators {
    using FluentValidation;
    using Brinotec.Modules.PatientInsurance.Resources;
    using Brinotec.Modules.PatientInsurance.ViewModels;

    public class EmployerGroupInsurancePopupEditViewModelValidator : AbstractValidator<EmployerGroupInsurancePopupEditViewModel>
    {
        public EmployerGroupInsurancePopupEditViewModelValidator()
            : base()
        {
            // Length(3, 30) is inclusive, so a 30-character name passes and a 31-character one
            // fails. NotNull and NotEmpty both use the RequiredField message.
            this.RuleFor(viewModel => viewModel.GroupName).NotNull().WithMessage(ValidationResources.RequiredField).NotEmpty().WithMessage(ValidationResources.RequiredField).Length(3, 30).WithMessage(ValidationResources.RequiredStringRange).WithName("Group Name");
            // The group number becomes optional when GroupNumbersDontVary is false, so an empty
            // number then produces no error.
            this.RuleFor(viewModel => viewModel.GroupNumber).NotNull().When((viewModel) =>
                {
                    return viewModel.GroupNumbersDontVary;
                }).WithMessage(ValidationResources.RequiredField).NotEmpty().When((viewModel) =>
                {
                    return viewModel.GroupNumbersDontVary;
                }).WithMessage(ValidationResources.RequiredField).Length(3, 17).When((viewModel) =>
                {
                    return viewModel.GroupNumbersDontVary;
                }).WithMessage(ValidationResources.RequiredStringRange).WithName("Group Number");
        }
    }
}
