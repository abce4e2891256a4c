/*
 * Checks appointment detail input: OtherInfo is optional, but when given it must be 2 to 155
 * characters and contain no semicolons or colons.
 */
using System;
using System.Linq;
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.ViewModels;

namespace Brinotec.Modules.Scheduling.Validators
{
    public class AppointmentDetailViewModelValidator : AbstractValidator<AppointmentDetailViewModel>
    {
        public AppointmentDetailViewModelValidator()
        {
            // The When condition skips the length check for null or empty text, while a single
            // character such as "a" fails.
            RuleFor(vm => vm.OtherInfo)
                .Length(2, 155).When(x => !string.IsNullOrEmpty(x.OtherInfo))
                    .WithMessage(ValidationResources.StringRange)
                    .WithName("Other Info");

            this.Custom(vm => OtherInfoSpecialCharacters(vm.OtherInfo));
        }

        private static ValidationFailure OtherInfoSpecialCharacters(string otherInfo)
        {
            if (otherInfo == null) return null;
            // Any ; or : fails, so "Follow-up: knee" returns a failure keyed to OtherInfo; a null
            // result from this method means no error.
            if (otherInfo.Contains(";") || otherInfo.Contains(":"))
            {
                return new ValidationFailure("OtherInfo", "Enter Reason for Appointment; can be up to 155 characters long (no semi-colons or colons).");
            }

            return null;
        }
    }
}
