/*
 * Validates taking a bed out of service. The date and reason are required, and comments are
 * optional. A custom check adds a failure when the comments contain a colon or semicolon.
 */
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.ViewModels;
using System;
using System.Linq;

namespace Brinotec.Modules.Adt.Validators
{
    public class InactivateBedViewModelValidator : AbstractValidator<InactivateBedViewModel>
    {
        public InactivateBedViewModelValidator()
        {
            RuleFor(vm => vm.OutOfServiceDate).NotNull().NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Out of Service Date");
            RuleFor(vm => vm.OutOfServiceReasonId).NotNull().NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Reason");
            // The length range applies only to non-empty comments, so a blank comment passes and
            // "ok" fails.
            RuleFor(vm => vm.Comments).Length(3, 30)
                .When(x => !string.IsNullOrEmpty(x.Comments)).WithMessage(ValidationResources.StringRange).WithName("Comments");
            // This uses the older Custom form, where a null return adds no failure.
            this.Custom(vm => OtherInfoSpecialCharacters(vm.Comments));
        }

        /// <summary>
        /// Returns null for null text or text with neither character. "leak; closed" yields a
        /// failure on "OtherInfo", and an empty string passes.
        /// </summary>
        private static ValidationFailure OtherInfoSpecialCharacters(string otherInfo)
        {
            if (otherInfo == null)
            {
                return null;
            }

            if (otherInfo.Contains(";") || otherInfo.Contains(":"))
            {
                return new ValidationFailure("OtherInfo",
                                             "Enter Reason for Appointment; can be up to 30 characters long (no semi-colons or colons).");
            }
            return null;
        }
    }
}
