/*
 * Requires at least one of the AOB and ROI dates on AobRoiEditViewModel; each rule only runs when
 * the other date is missing.
 */
using System.Linq.Expressions;
using FluentValidation;
using Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
  public class AobRoiEditViewModelValidator : AbstractValidator<AobRoiEditViewModel>
  {
    public AobRoiEditViewModelValidator()
    {
      // At least one of AOB and ROI must be filled in
      RuleFor(viewModel => viewModel.AobDate).NotNull().When(viewModel => !viewModel.RoiDate.HasValue).WithMessage(ValidationResources.ConditionalRequiredField, "AOB Date", "ROI Date");
      // With both dates null both rules fail, giving one message per field; setting either date
      // clears both.
      RuleFor(viewModel => viewModel.RoiDate).NotNull().When(viewModel => !viewModel.AobDate.HasValue).WithMessage(ValidationResources.ConditionalRequiredField, "ROI Date", "AOB Date");
    }
  }
}
