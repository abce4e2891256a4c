/*
 * Requires Access Code, Old Verify Code and Verify Code to be filled, reporting each under the
 * display name given. The confirmation field has no rule here; the view model matches it against
 * Verify Code.
 */
using FluentValidation;

namespace Brinotec.Security.ViewModels
{
    public class ModifyVerifyCodeViewModelValidator : AbstractValidator<ModifyVerifyCodeViewModel>
    {
        public ModifyVerifyCodeViewModelValidator()
        {
            RuleFor(viewModel => viewModel.AccessCode).NotEmpty().WithMessage("{PropertyName} is a required field.").NotNull().WithMessage("{PropertyName} is a required field.").WithName("Access Code");
            RuleFor(viewModel => viewModel.OldVerifyCode).NotEmpty().WithMessage("{PropertyName} is a required field.").NotNull().WithMessage("{PropertyName} is a required field.").WithName("Old Verify Code");
            RuleFor(viewModel => viewModel.VerifyCode).NotEmpty().WithMessage("{PropertyName} is a required field.").NotNull().WithMessage("{PropertyName} is a required field.").WithName("Verify Code");
        }
    }
}
