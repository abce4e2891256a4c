/*
 * Validates the veteran edit form. Two optional text fields get length limits, and three optional
 * dates are checked against the form's own MinDateValue and MaxDateValue and against each other.
 * The date checks are Custom callbacks that return a ValidationFailure or null, where null means
 * the check passed, so each callback yields at most one failure.
 */
using System;
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class VeteranEditViewModelValidator : AbstractValidator<VeteranEditViewModel>
    {
        public VeteranEditViewModelValidator()
        {
            // Claim number is optional; when entered it must be 7 or 8 characters long, so
            // "123456" fails.
            RuleFor(viewModel => viewModel.ClaimNumber).Length(7, 8).When(viewModel => !String.IsNullOrEmpty(viewModel.ClaimNumber)).WithMessage(ValidationResources.StringRange).WithName("Claim Number");
            RuleFor(viewModel => viewModel.DescriptionOfVaDisability).Length(3, 60).When(viewModel => !string.IsNullOrEmpty(viewModel.DescriptionOfVaDisability)).WithMessage(ValidationResources.StringRange).WithName("Description of VA Disibility");
            // Entry must come strictly before separation; this check runs only when both dates are
            // set.
            this.Custom(ServiceEntryDateChecks);
            this.Custom(viewModel => DateMinMax(viewModel.ServiceEntryDate, viewModel, nameof(VeteranEditViewModel.ServiceEntryDate), "Service Entry Date"));
            this.Custom(viewModel => DateMinMax(viewModel.ServiceSeparationDate, viewModel, nameof(VeteranEditViewModel.ServiceSeparationDate), "Service Separation Date"));
            this.Custom(viewModel => DateMinMax(viewModel.DateVaCardCopyObtained, viewModel, nameof(VeteranEditViewModel.DateVaCardCopyObtained), "Date VA Card Copy Obtained"));
        }

        /// <summary>
        /// An empty date passes; a set date is reported under propertyName, and the message uses
        /// displayName when one is given.
        /// </summary>
        private static ValidationFailure DateMinMax(DateTime? date, VeteranEditViewModel viewModel, string propertyName,
                                          string displayName)
        {
            if (date.HasValue)
            {
                if (date < viewModel.MinDateValue)
                    return new ValidationFailure(propertyName,
                                                 string.Format(
                                                     ValidationResources.ValueLaterThanOrEqualTo,
                                                     displayName ?? propertyName,
                                                     $"{ viewModel.MinDateValue:d}"));
                // The minimum check returns first, so a date can fail only one bound at a time.
                if (date > viewModel.MaxDateValue)
                    return new ValidationFailure(propertyName,
                                                 string.Format(
                                                     ValidationResources.ValueEarlierThanOrEqualTo,
                                                     displayName ?? propertyName,
                                                     $"{ viewModel.MaxDateValue:d}"));
            }
            return null;
        }

        private static ValidationFailure ServiceEntryDateChecks(VeteranEditViewModel viewModel)
        {
            // Equal dates fail as well because the test is >=, and the failure is attached to the
            // entry date field.
            if (viewModel.ServiceEntryDate != null && viewModel.ServiceSeparationDate != null && viewModel.ServiceEntryDate.Value >= viewModel.ServiceSeparationDate)
            {
                return new ValidationFailure(nameof(VeteranEditViewModel.ServiceEntryDate), string.Format(
                    ValidationResources.ValueLaterThan, "Service Entry Date", "Service Seperation Date"));
            }
            return null;
        }

    }
}
