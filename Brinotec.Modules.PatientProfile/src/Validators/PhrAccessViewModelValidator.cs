/*
 * Validates PHR access and handout entries. The access id and the access date are required
 * together, because each one's NotEmpty rule runs only when the other is filled. Three custom
 * checks then reject a handout date already present in the history and keep both dates between
 * MinDate and TodayDate.
 */
using System;
using System.Linq;
using FluentValidation;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class PhrAccessViewModelValidator : AbstractValidator<PhrAccessViewModel>
    {
        public PhrAccessViewModelValidator()
        {
            // The later WithMessage replaces the resource message on NotEmpty, so the specific
            // sentence is the one shown.
            RuleFor(viewModel => viewModel.PhrAccessId)
                .NotEmpty()
                .WithMessage(Resources.ValidationResources.RequiredField)
                .WithName("PHR Access")
                .When(x => x.PhrAccessDate.HasValue)
                .WithMessage("PHR Access is required when date is provided.");

            RuleFor(viewModel => viewModel.PhrAccessDate)
                .NotEmpty()
                .WithMessage(Resources.ValidationResources.RequiredField)
                .WithName("PHR Access date")
                .When(x => !string.IsNullOrEmpty(x.PhrAccessId))
                .WithMessage("PHR Access date is required when access is provided.");

            this.Custom(DateAlreadyExist);

            this.Custom(vm => DateMinMax(vm, vm.PhrAccessDate, "PhrAccessDate", "PHR Access Date"));
            this.Custom(vm => DateMinMax(vm, vm.PhrHandoutDate, "PhrHandoutDate", "PHR Handout Date"));
        }

        /// <summary>
        /// Fails when any history entry has the same handout date, and an empty history passes.
        /// Nullable equality treats null as equal to null, so a null handout date matches a history
        /// entry that has no date.
        /// </summary>
        private static FluentValidation.Results.ValidationFailure DateAlreadyExist(PhrAccessViewModel viewModel)
        {
            return viewModel.PhrHandoutHistory.Any(x => x.PhrHandoutDate == viewModel.PhrHandoutDate)
                ? new FluentValidation.Results.ValidationFailure("PhrHandoutDate", "PHR Handout Date already exists.")
                : null;
        }

        private static FluentValidation.Results.ValidationFailure DateMinMax(PhrAccessViewModel vm, DateTime? date, string propertyName, string displayName)
        {
            if (date != null)
            {
                // TodayDate is checked before MinDate, so a date reports at most one failure, and
                // the bound it broke is passed as the attempted value. A null date passes both
                // checks.
                if (date.Value > vm.TodayDate)
                {
                    return new FluentValidation.Results.ValidationFailure(propertyName, string.Format(Resources.ValidationResources.ValueEarlierThanOrEqualTo, displayName, vm.TodayDate.ToShortDateString()), vm.TodayDate);
                }

                if (date.Value < vm.MinDate)
                {
                    return new FluentValidation.Results.ValidationFailure(propertyName, string.Format(Resources.ValidationResources.ValueGreaterThanOrEqualTo, displayName, vm.MinDate.ToShortDateString()), vm.MinDate);
                }
            }

            return null;
        }
    }
}
