/*
 * Validates edits to a patient's death information. The date-of-death and certificate-number rules
 * are switched off when IsClearingDeathInfo is set. The custom time check runs in every case, but
 * it only looks at DeathTime when a date of death is present, and it reports its failure against
 * the DeathTime property.
 */
using System;
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;
using FluentValidation.Results;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class DeathInfoEditViewModelValidator : AbstractValidator<DeathInfoEditViewModel>
    {
        public DeathInfoEditViewModelValidator()
        {
            RuleFor(viewModel => viewModel.DateOfDeath)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .When(viewModel => !viewModel.IsClearingDeathInfo)  // This rule not applied when clearing death info
                .WithName("Date of Death");

            // A non-empty number must be 6 to 8 characters, bounds inclusive, and an empty one
            // passes.
            RuleFor(viewModel => viewModel.DeathCertificateNo)
                .Length(6, 8)
                .WithMessage(ValidationResources.StringRange)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.DeathCertificateNo) && !viewModel.IsClearingDeathInfo)    // This rule not applied when clearing death info
                .WithName("Death Certificate Number");

            this.Custom(x => DateValidation(x, x.DeathTime, "DeathTime"));
        }

        private static ValidationFailure DateValidation(DeathInfoEditViewModel vm, TimeSpan? deathTime, string propertyName)
        {
            if (vm.DateOfDeath == null)  // There is nothing to validate.
            {
                return null;
            }

            // For a date of today or later, only the time of day is compared with the current
            // clock: at 10:00, a DeathTime of 14:30 fails while 09:00 passes.
            if (vm.DateOfDeath.Value >= DateTime.Today)
            {
                var timeOfDay = DateTime.Now.TimeOfDay;

                if (deathTime != null && deathTime > timeOfDay)
                {
                    return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueLessThanOrEqualTo, "Time of Death", DateTime.Now));
                }
            }

            return null;
        }
    }
}
