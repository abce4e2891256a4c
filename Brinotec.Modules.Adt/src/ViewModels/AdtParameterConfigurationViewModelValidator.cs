using FluentValidation;
using Brinotec.Modules.Adt.Resources;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    ///     Validator for the AdtSiteParameterConfigurationViewModel view model.  The AdtSiteParameterConfigurationViewModel
    ///     view model depends on this Validator.  If any rules or properties are added, changed or deleted in this Validator, a
    ///     corresponding addition, change or delete will need to be made in AdtSiteParameterConfigurationViewModel view model.
    /// </summary>
    public class AdtParameterConfigurationViewModelValidator : AbstractValidator<AdtSiteParameterConfigurationViewModel>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AdtParameterConfigurationViewModelValidator" /> class.
        /// </summary>
        public AdtParameterConfigurationViewModelValidator()
        {
            // Skip the Null check if the bulletin is not required
            RuleFor(vm => vm.TimeLengthOfReadmission).NotNull().When(x => x.ReadmissionBulletin).WithName("Time Length of Readmission").WithMessage(ValidationResources.RequiredField);
            // Like the readmission rule above, this only demands a value while its bulletin flag
            // is set. With the flag cleared, a null time length passes.
            RuleFor(vm => vm.TimeLengthForAdmitDs).NotNull().When(x => x.AdmitAfterDischargeBulletin).WithName("Time Length for Admit DS").WithMessage(ValidationResources.RequiredField);
            // A null ICU return time length is rejected only when ReturnToIcuBulletin is true.
            RuleFor(vm => vm.TimeLengthForReturnToIcu).NotNull().When(x => x.ReturnToIcuBulletin).WithName("Time Length for Return to ICU").WithMessage(ValidationResources.RequiredField);

        }

    }

}
