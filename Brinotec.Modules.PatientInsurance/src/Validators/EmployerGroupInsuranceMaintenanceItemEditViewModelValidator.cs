/*
 * Validates the employer group insurance maintenance edit form with FluentValidation. A group name
 * is always required and limited to 3–30 characters. A group number is checked only when the view
 * model says group numbers don't vary.
 */
namespace Brinotec.Modules.PatientInsurance.Validators {
    using FluentValidation;
    using Brinotec.Modules.PatientInsurance.Resources;
    using Brinotec.Modules.PatientInsurance.ViewModels;

    public class EmployerGroupInsuranceMaintenanceItemEditViewModelValidator : AbstractValidator<EmployerGroupInsuranceMaintenanceItemEditViewModel>
    {
        public EmployerGroupInsuranceMaintenanceItemEditViewModelValidator()
            : base()
        {
            // NotEmpty rejects whitespace, while Length counts characters, so "AB" fails with
            // RequiredStringRange and "   " fails NotEmpty but passes Length. WithName puts "Group
            // Name" into both messages.
            this.RuleFor(viewModel => viewModel.GroupName).NotNull().WithMessage(ValidationResources.RequiredField).NotEmpty().WithMessage(ValidationResources.RequiredField).Length(3, 30).WithMessage(ValidationResources.RequiredStringRange).WithName("Group Name");
            // Each When repeats the GroupNumbersDontVary test, so a false flag skips all three
            // checks. When it is true, a number such as "12" fails the 3–17 range.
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
