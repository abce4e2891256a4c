using System;
using FluentValidation;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class AuthorizationContactViewModelValidator : AbstractValidator<AuthorizationContactViewModel>
    {
        public AuthorizationContactViewModelValidator()
        {
            string earliestServiceDateString = "12/31/1870";
            // The cutoff is kept as a string as well because the same text is shown in the error
            // message. The date is built from its parts, so it does not depend on the culture.
            DateTime earliestServiceDate = new DateTime(1870, 12, 31);

            // A valid contact date is strictly after the cutoff, so 12/31/1870 itself fails. It
            // must also be no later than today, so a date tomorrow fails.
            RuleFor(viewModel => viewModel.ContactDate)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .GreaterThan(earliestServiceDate)
                .WithMessage(ValidationResources.ValueLaterThan, "Contact Date", earliestServiceDateString)
                .LessThanOrEqualTo(DateTime.Today)
                .WithMessage(ValidationResources.ValueEarlierThanOrEqualTo,"Contact Date",DateTime.Today.ToShortDateString())
                .WithName("Contact Date");
        }
    }
}
