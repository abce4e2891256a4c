/*
 * Requires a patient and an attending physician for a provider transfer, and keeps the transfer
 * date from 1871-01-01 through today.
 */
using System;
using FluentValidation;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Validators
{
    public class TransferProviderViewModelValidator : AbstractValidator<TransferProviderViewModel>
    {
        public TransferProviderViewModelValidator()
        {
            RuleFor(vm => vm.Patient).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Patient");
            // WithName supplies the label that appears in the message in place of the property
            // name.
            RuleFor(vm => vm.AttendingPhysician).NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Attending Physician");

            // GreaterThan rejects 12/31/1870 itself. The today bound is fixed when this
            // constructor runs, so a validator kept past midnight still uses the earlier day.
            RuleFor(vm => vm.Datetime.Date)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
               .GreaterThan(new DateTime(1870, 12, 31)).WithMessage(ValidationResources.ValueLaterThan, "Transfer Datetime", "12/31/1870")
               .LessThanOrEqualTo(DateTime.Today).WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Transfer Datetime", DateTime.Today.ToShortDateString())
               .WithName("Transfer Datetime");
        }
    }
}
