/*
 * Declares the FluentValidation rules for a case-application form model. The obtained date and
 * application type are always required. The submitted date and submitter are required only when
 * the model shows submit fields, and the status date only on a status change. An optional reason
 * is length-checked once entered. Each rule supplies a display name and a resource message whose
 * placeholders are filled by the extra arguments.
 */
using FluentValidation;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.ViewModels;
using System;

namespace Brinotec.Modules.PatientInsurance.Validators
{
    public class CaseApplicationValidator
        : AbstractValidator<CaseApplicationViewModel>
    {
        /// <summary>
        /// DateTime.Today is read once, when the validator is constructed, so the upper date bound
        /// and the date shown in its message are those of the creation day.
        /// </summary>
        public CaseApplicationValidator()
        {
            // The lower bound is exclusive: 12/31/1870 fails and 1/1/1871 passes.
            RuleFor(model => model.DateApplicationObtained)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .GreaterThan(new DateTime(1870, 12, 31))
                .WithMessage(ValidationResources.ValueLaterThan, "Date Application Obtained", "12/31/1870")
                .LessThanOrEqualTo(DateTime.Today)
                .WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Date Application Obtained", DateTime.Today.ToShortDateString())
                .WithName("Date Application Obtained");

            // Each When applies its condition to the validators chained before it, so with
            // ShowSubmitFields false none of these checks run and a null or out-of-range date is
            // accepted.
            RuleFor(model => model.DateApplicationSubmitted)
                .NotNull()
                .When(model => model.ShowSubmitFields)
                .WithMessage(ValidationResources.ConditionalRequiredField2, "Date Application Submitted", "application has been submitted")
                .GreaterThan(new DateTime(1870, 12, 31))
                .When(model => model.ShowSubmitFields)
                .WithMessage(ValidationResources.ValueLaterThan, "Date Application Submitted", "12/31/1870")
                .LessThanOrEqualTo(DateTime.Today)
                .When(model => model.ShowSubmitFields)
                .WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Date Application Submitted", DateTime.Today.ToShortDateString())
                .WithName("Date Application Submitted");

            // Follows the same pattern as the submitted date, but every check is gated by
            // IsChangeStatus.
            RuleFor(model => model.StatusDate)
                .NotNull()
                .When(model => model.IsChangeStatus)
                .WithMessage(ValidationResources.ConditionalRequiredField2, "Status Date", "application has been submitted")
                .GreaterThan(new DateTime(1870, 12, 31))
                .When(model => model.IsChangeStatus)
                .WithMessage(ValidationResources.ValueLaterThan, "Status Date", "12/31/1870")
                .LessThanOrEqualTo(DateTime.Today)
                .When(model => model.IsChangeStatus)
                .WithMessage(ValidationResources.ValueEarlierThanOrEqualTo, "Status Date", DateTime.Today.ToShortDateString())
                .WithName("Status Date");

            // NotEmpty rejects null and the type's default value, such as 0 for a numeric id, so
            // an unselected type fails.
            RuleFor(model => model.ApplicationTypeId)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField).WithName("Application Type");

            RuleFor(model => model.SubmittedBy)
                .NotNull()
                .When(model => model.ShowSubmitFields)
                .WithMessage(ValidationResources.ConditionalRequiredField2, "Submitted By", "application has been submitted").WithName("Submitted By");

            // Null or empty text skips the check; otherwise 2 characters fail, 3 to 45 pass and 46
            // fail.
            RuleFor(model => model.ReasonForSubmission)
                .Length(3, 45)
                .When(model => !string.IsNullOrEmpty(model.ReasonForSubmission))
                .WithMessage(ValidationResources.StringLength).WithName("Reason For Submission");
        }
    }
}
