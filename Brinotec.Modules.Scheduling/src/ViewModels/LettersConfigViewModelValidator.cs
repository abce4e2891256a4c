/*
 * Declares no rules for LettersConfigViewModel, so validation against it yields no failures.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    using FluentValidation;

    public class LettersConfigViewModelValidator : AbstractValidator<LettersConfigViewModel>
    {
        public LettersConfigViewModelValidator()
        {
        }
    }
}
