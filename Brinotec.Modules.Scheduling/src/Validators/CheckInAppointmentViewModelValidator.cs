/*
 * Checks a check-in form: a time is required, and optional free text must be 2 to 155 characters
 * with no semicolons or colons. A clinic stop code or a provider is required only when the model's
 * flags ask for one. Two custom checks sit beside the rule chain, one tying the check-in time to
 * the appointment's date and the current clock, the other scanning the free text.
 */
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.ViewModels;
using System;


namespace Brinotec.Modules.Scheduling.Validators
{
    public class CheckInAppointmentViewModelValidator : AbstractValidator<CheckInAppointmentViewModel>
    {
        public CheckInAppointmentViewModelValidator()
        {
	        RuleFor(model => model.CheckinTime).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Check-In Time");
            RuleFor(model => model.OtherInfo).Length(2, 155).When(viewModel => !string.IsNullOrEmpty(viewModel.OtherInfo)).WithMessage(ValidationResources.StringRange).WithName("Other Info");
	        RuleFor(model => model.SelectedClinicStopCode).NotNull().When(x => x.MultipleClinicCodesUsed).WithMessage(ValidationResources.RequiredField).WithName("Clinic Stop Code");

            RuleFor(vm => vm.SelectedProvider).NotNull().When(x => x.VisitProviderRequired).WithMessage(ValidationResources.RequiredField).WithName("Provider");
            
            this.Custom(vm => DateMinMax(vm.CheckinTime, vm, "CheckinTime", "Check-In Time"));
            this.Custom(vm => OtherInfoSpecialCharacters(vm.OtherInfo));
        }

        private static ValidationFailure OtherInfoSpecialCharacters(string otherInfo)
        {
            if (otherInfo == null)
                return null;

            // An empty string holds neither character, so it passes here, just as it skips the
            // length rule.
            if (otherInfo.Contains(";") || otherInfo.Contains(":"))
                return new ValidationFailure("OtherInfo", "Enter Reason for Appointment; can be up to 155 characters long (no semi-colons or colons).");

            return null;
        }

        /// <summary>
        /// Validates a date against the scheduled appointment date and the current time
        /// </summary>
        private static ValidationFailure DateMinMax(DateTime date, CheckInAppointmentViewModel viewModel, string propertyName, string displayName = null)
        {
            // Without an appointment there is no scheduled date to compare against, so any
            // check-in time passes.
            if (viewModel.Appointment == null)
                return null;

            // Must be the same day as the scheduled appointment date
            if (date.Date != viewModel.Appointment.AppointmentDateTime.Date)
            {
                // Only calendar dates are compared, so any time on the scheduled day passes. For
                // example, an appointment at 14:00 on the 5th accepts an 08:00 check-in that day
                // but not one on the 4th.
                return new ValidationFailure(propertyName, 
                              string.Format(ValidationResources.ValueSameAsScheduledDate, "Check-In Date", viewModel.Appointment.AppointmentDateTime.Date.ToString("d")));
            }

            // Can't be in the future
            if (date > DateTime.Now.AddMinutes(1))
                return new ValidationFailure(propertyName, string.Format(ValidationResources.ValueLessThanOrEqualTo, displayName ?? propertyName, DateTime.Now.ToString("g")));

            return null;
        }
    }
}
