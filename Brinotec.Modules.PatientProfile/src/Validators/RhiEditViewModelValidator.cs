/*
 * Declares validation for an RHI edit: status, approved date and approving official are required,
 * the official must fit a LASTNAME,FIRSTNAME pattern, and the Rhi text is length-checked only when
 * present.
 */
using FluentValidation;
using Brinotec.Modules.PatientProfile.ViewModels;
using Brinotec.Modules.PatientProfile.Resources;
namespace Brinotec.Modules.PatientProfile.Validators
{
    public class RhiEditViewModelValidator : AbstractValidator<RhiEditViewModel>
    {
        public RhiEditViewModelValidator()
        {
            RuleFor(viewModel => viewModel.StatusId)
             .NotEmpty().WithMessage(ValidationResources.RequiredField)
             .WithName("Status");
            RuleFor(viewModel => viewModel.ApprovedDate)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .WithName("Approved Date");
           //This regex makes sure that the approving official is in the following format:
            //LASTNAME,FIRSTNAME [MIDDLE] [SUFFIX]
            //It also restricts the length and which characters can be used.
            RuleFor(viewModel => viewModel.ApprovingOfficial)
               .NotEmpty().WithMessage(ValidationResources.RequiredField)
               .Length(3, 20).WithMessage(ValidationResources.RequiredStringRange)
               .Matches(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$")
               .WithMessage(ValidationResources.MatchesValidationFormat, "Approving Official", "LASTNAME,FIRSTNAME")
               .WithName("Approving Official");

            RuleFor(viewModel => viewModel.Rhi)
                .Length(3, 80).When(viewModel => (!string.IsNullOrEmpty(viewModel.Rhi)))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Reason");
        }
    }
}
