/*
 * Builds FluentValidation rules for the MSP questionnaire view model, keyed mostly on CurrentPage
 * so that each step of the form checks only the fields it uses. Most rules are date range checks
 * with two bounds: later than a fixed cutoff at the end of 1870, and earlier than the start of
 * tomorrow, so any time today is accepted. Other rules require at least one reason flag on page 2,
 * keep the signature date on or after the survey date on page 6, and hold optional identifier
 * strings to 3 to 20 characters. All rules are registered in the constructor, so an instance is
 * ready to validate as soon as it is built.
 */
using FluentValidation;
using Brinotec.Modules.PatientInsurance.Resources;using Brinotec.Modules.PatientInsurance.ViewModels;

using System;
using System.Globalization;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    /// <summary>
    /// Validator for <see cref="MspQuestionaireViewModel"/>.
    /// </summary>
    public class MspQuestionaireViewModelValidator : AbstractValidator<MspQuestionaireViewModel>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="MspQuestionaireViewModelValidator"/>.
        /// </summary>
        public MspQuestionaireViewModelValidator()
        {
            // This rule has no When, so it runs on every page. The arguments to GreaterThan,
            // LessThan and WithMessage are evaluated once, when the constructor runs, so a
            // validator kept alive past midnight still uses the day it was built. The bound is
            // strict: the cutoff day at midnight fails and the next day passes.
            RuleFor(viewModel => viewModel.DateSurveyGiven)
                .GreaterThan(DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture))
                    .WithMessage(ValidationResources.ValueLaterThan, "Date Survey Given", "12/31/1870")
                .LessThan(DateTime.Today.AddDays(1))
                    .WithMessage(ValidationResources.ValueEarlierThan, "Date Survey Given", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Date Survey Given");

            // The three reason rules run the same test and ignore their own value: each passes
            // when any of ESRD, disability or age is true and fails when all three are null or
            // false. Example: ESRD null, disability false, age null gives false, so the same
            // message is reported three times, once under each property name.
            RuleFor(viewModel => viewModel.IsReasonAge)
                .Must((vm, ira) =>
                {
                    // Null counts the same as false, so an unanswered ESRD box is treated as not
                    // selected.
                    if (vm.IsReasonEsrd == null || vm.IsReasonEsrd == false)
                    {
                        if (vm.IsReasonDisability == null || vm.IsReasonDisability == false)
                        {
                            // Neither ESRD nor disability is chosen, so the result now rests on
                            // age alone.
                            return vm.IsReasonAge == true;
                        }
                    }

                    // Reached when ESRD or disability is true, which satisfies the rule whatever
                    // age holds.
                    return true;
                }).When(viewModel => viewModel.CurrentPage == 2).WithMessage("Age, Disability, or ESDR must be selected").WithName("Is Reason Age");

            // Same test as the age rule, reported under the disability name.
            RuleFor(viewModel => viewModel.IsReasonDisability)
                .Must((vm, ird) =>
                {
                    // ESRD is unset, so disability or age still has to be true.
                    if (vm.IsReasonEsrd == null || vm.IsReasonEsrd == false)
                    {
                        if (vm.IsReasonDisability == null || vm.IsReasonDisability == false)
                        {
                            // Example: all three null makes this false and the rule fails.
                            return vm.IsReasonAge == true;
                        }
                    }

                    // ESRD or disability is true, so no check on age is needed.
                    return true;
                }).When(viewModel => viewModel.CurrentPage == 2).WithMessage("Age, Disability, or ESDR must be selected").WithName("Is Reason Disability");

            // Same test again, reported under the ESRD name.
            RuleFor(viewModel => viewModel.IsReasonEsrd)
                .Must((vm, ire) =>
                {
                    if (vm.IsReasonEsrd == null || vm.IsReasonEsrd == false)
                    {
                        if (vm.IsReasonDisability == null || vm.IsReasonDisability == false)
                        {
                            // Age is the last flag left; only a true value passes.
                            return vm.IsReasonAge == true;
                        }
                    }

                    // Example: only ESRD true reaches this line and passes.
                    return true;
                }).When(viewModel => viewModel.CurrentPage == 2).WithMessage("Age, Disability, or ESDR must be selected").WithName("Is Reason Esrd");

            // Checked only on page 6 and only when a signature date is present; a null date skips
            // both checks. The first message reads the survey date through a lambda, so it shows
            // the value of the model being validated, while the second message's date is fixed
            // when the constructor runs.
            RuleFor(viewModel => viewModel.SignatureDate)
                .Must((vm, date) => date >= vm.DateSurveyGiven)
                .When(viewModel => viewModel.SignatureDate != null && viewModel.CurrentPage == 6)
                    .WithMessage(ValidationResources.ValueLaterThanOrEqualTo, viewModel => "Signature Date", viewModel => viewModel.DateSurveyGiven.ToShortDateString())
                .Must(date => date < DateTime.Today.AddDays(1))
                .When(viewModel => viewModel.SignatureDate != null && viewModel.CurrentPage == 6)
                    .WithMessage(ValidationResources.ValueEarlierThan, "Signature Date", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Signature Date");

            // Unlike the injury date rule, the condition has no null test on the date; the date is
            // checked whenever the benefits flag is true, on any page.
            RuleFor(viewModel => viewModel.P1DateBlackLungBenefitsBegan)
                .Must(date => date > DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture))
                .When(viewModel => viewModel.P1ReceivingBlBenefits == true)
                .When(viewModel => viewModel.P1ReceivingBlBenefits == true)
                    .WithMessage(ValidationResources.ValueLaterThan, "Date Black Lung Benefits Began", "12/31/1870")
                .Must(date => date < (DateTime.Today.AddDays(1)))
                .When(viewModel => viewModel.P1ReceivingBlBenefits == true)
                    .WithMessage(ValidationResources.ValueEarlierThan, "Date Black Lung Benefits Began", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Date Black Lung Benefits Began");

            // Depends only on the date being present, not on the page, so it is checked on every
            // page once entered.
            RuleFor(viewModel => viewModel.P1DateOfInjuryIllness)
                .Must(date => date > DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture))
                .When(viewModel => viewModel.P1DateOfInjuryIllness != null)
                    .WithMessage(ValidationResources.ValueLaterThan, "Date Of Injury/Illness", "12/31/1870")
                .Must(date => date < (DateTime.Today.AddDays(1)))
                .When(viewModel => viewModel.P1DateOfInjuryIllness != null)
                    .WithMessage(ValidationResources.ValueEarlierThan, "Date Of Injury/Illness", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Date Of Injury/Illness");

            // Length counts every character, so "AB" fails, "ABC" passes and 21 characters fail. A
            // blank or whitespace-only value skips the check, and so does any value when the
            // work-related flag is null or false.
            RuleFor(viewModel => viewModel.P1PatientsPolicyOrIdNumber).Length(3, 20)
                .When(viewModel => viewModel.P1WasThisWorkRelated != null && viewModel.P1WasThisWorkRelated.Value == true && !string.IsNullOrWhiteSpace(viewModel.P1PatientsPolicyOrIdNumber))
                    .WithMessage(ValidationResources.StringRange).WithName("Policy Or Id Number");

            // FluentValidation's When by default covers every validator added before it in the
            // chain. So the lower-bound check needs both conditions, including the
            // non-work-related flag, while the upper-bound check needs only a present date and
            // CurrentPage above zero.
            RuleFor(viewModel => viewModel.P2DateOfAccident)
                .Must(date => date > DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture))
                .When(viewModel => viewModel.P2WasThisNonWorkRelated != null && viewModel.P2WasThisNonWorkRelated.Value == true && viewModel.P2DateOfAccident != null && viewModel.CurrentPage > 0)
                    .WithMessage(ValidationResources.ValueLaterThan, "Date of Accident", "12/31/1870")
                .Must(date => date < (DateTime.Today.AddDays(1)))
                .When(viewModel => viewModel.P2DateOfAccident != null && viewModel.CurrentPage > 0)
                    .WithMessage(ValidationResources.ValueEarlierThan, "Date of Accident", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Date Of Accident");

            // Blank values skip the check, so the field stays optional. Its display name is the
            // same as the next rule's, so both fields report "Claim Number".
            RuleFor(viewModel => viewModel.P2ResponsiblePartyClaimNumber).Length(3, 20)
                .When(viewModel => !string.IsNullOrWhiteSpace(viewModel.P2ResponsiblePartyClaimNumber))
                    .WithMessage(ValidationResources.StringRange).WithName("Claim Number");

            // Same 3 to 20 character check as the responsible-party claim number, applied only
            // when a value is entered.
            RuleFor(viewModel => viewModel.P2TplClaimNumber).Length(3, 20)
                .When(viewModel => !string.IsNullOrWhiteSpace(viewModel.P2TplClaimNumber))
                    .WithMessage(ValidationResources.StringRange).WithName("Claim Number");

            // The P4 retirement dates are checked on page 3, so the number in the property names
            // runs one ahead of CurrentPage.
            RuleFor(viewModel => viewModel.P4DateOfRetirement)
                .Must(date => date > DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture))
                .When(viewModel => viewModel.CurrentPage == 3 && viewModel.P4DateOfRetirement != null)
                    .WithMessage(ValidationResources.ValueLaterThan, "Date Of Retirement", "12/31/1870")
                .Must(date => date < (DateTime.Today.AddDays(1)))
                .When(viewModel => viewModel.CurrentPage == 3 && viewModel.P4DateOfRetirement != null)
                    .WithMessage(ValidationResources.ValueEarlierThan, "Date Of Retirement", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Date Of Retirement");

            // Same page and bounds as the patient's retirement date; a null value skips both
            // checks.
            RuleFor(viewModel => viewModel.P4SpousesDateOfRetirement)
                .Must(date => date > DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture))
                .When(viewModel => viewModel.CurrentPage == 3 && viewModel.P4SpousesDateOfRetirement != null)
                    .WithMessage(ValidationResources.ValueLaterThan, "Spouses Date Of Retirement", "12/31/1870")
                .Must(date => date < (DateTime.Today.AddDays(1)))
                .When(viewModel => viewModel.CurrentPage == 3 && viewModel.P4SpousesDateOfRetirement != null)
                    .WithMessage(ValidationResources.ValueEarlierThan, "Spouses Date Of Retirement", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Spouses Date Of Retirement");

            // The P5 retirement dates are checked on page 4, with the same bounds as the page 3
            // dates.
            RuleFor(viewModel => viewModel.P5DateOfRetirement)
                .Must(date => date > DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture))
                .When(viewModel => viewModel.CurrentPage == 4 && viewModel.P5DateOfRetirement != null)
                    .WithMessage(ValidationResources.ValueLaterThan, "Date Of Retirement", "12/31/1870")
                .Must(date => date < (DateTime.Today.AddDays(1)))
                .When(viewModel => viewModel.CurrentPage == 4 && viewModel.P5DateOfRetirement != null)
                    .WithMessage(ValidationResources.ValueEarlierThan, "Date Of Retirement", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Date Of Retirement");

            // Shares its display name with the page 3 spouse rule, so messages from both pages
            // read the same.
            RuleFor(viewModel => viewModel.P5SpousesDateOfRetirement)
                .Must(date => date > DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture))
                .When(viewModel => viewModel.CurrentPage == 4 && viewModel.P5SpousesDateOfRetirement != null)
                    .WithMessage(ValidationResources.ValueLaterThan, "Spouses Date Of Retirement", "12/31/1870")
                .Must(date => date < (DateTime.Today.AddDays(1)))
                .When(viewModel => viewModel.CurrentPage == 4 && viewModel.P5SpousesDateOfRetirement != null)
                    .WithMessage(ValidationResources.ValueEarlierThan, "Spouses Date Of Retirement", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Spouses Date Of Retirement");

            // Checked on page 5 when the transplant flag is true; the condition has no null test
            // on the date.
            RuleFor(viewModel => viewModel.P6DateOfTransplant)
                .Must(date => date > DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture))
                .When(viewModel => viewModel.CurrentPage == 5 && viewModel.P6RecdKidneyTransplant == true)
                    .WithMessage(ValidationResources.ValueLaterThan, "Date Of Transplant", "12/31/1870")
                .Must(date => date < (DateTime.Today.AddDays(1)))
                .When(viewModel => viewModel.CurrentPage == 5 && viewModel.P6RecdKidneyTransplant == true)
                    .WithMessage(ValidationResources.ValueEarlierThan, "Date Of Transplant", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Date Of Transplant");

            // Checked on page 5 when the dialysis flag is true, with no null test on the date
            // itself.
            RuleFor(viewModel => viewModel.P6DateDialysisBegan)
                .Must(date => date > DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture))
                .When(viewModel => viewModel.CurrentPage == 5 && viewModel.P6RecdMaintDialysisTreat == true)
                    .WithMessage(ValidationResources.ValueLaterThan, "Date Dialysis Began", "12/31/1870")
                .Must(date => date < (DateTime.Today.AddDays(1)))
                .When(viewModel => viewModel.CurrentPage == 5 && viewModel.P6RecdMaintDialysisTreat == true)
                    .WithMessage(ValidationResources.ValueEarlierThan, "Date Dialysis Began", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Date Dialysis Began");

            // Needs the dialysis flag and a present date, so the training date is optional even
            // when dialysis is reported.
            RuleFor(viewModel => viewModel.P6DateTrainingStarted)
                .Must(date => date > DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture))
                .When(viewModel => viewModel.CurrentPage == 5 && viewModel.P6RecdMaintDialysisTreat == true && viewModel.P6DateTrainingStarted != null)
                    .WithMessage(ValidationResources.ValueLaterThan, "Date Training Started", "12/31/1870")
                .Must(date => date < (DateTime.Today.AddDays(1)))
                .When(viewModel => viewModel.CurrentPage == 5 && viewModel.P6RecdMaintDialysisTreat == true && viewModel.P6DateTrainingStarted != null)
                    .WithMessage(ValidationResources.ValueEarlierThan, "Date Training Started", DateTime.Today.AddDays(1).ToShortDateString()).WithName("Date Training Started");
        }
    }
}
