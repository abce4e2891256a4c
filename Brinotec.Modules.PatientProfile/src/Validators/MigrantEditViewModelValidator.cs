/*
 * Validates the migrant worker and homeless sections of the patient profile edit form, each only
 * while its DisplayMigrant or DisplayHomeless flag is set. Both sections follow one pattern: the
 * status is required while shown, the type only when the status is "Y", and the question date once
 * any non-blank status is chosen.
 */
using System;
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class MigrantEditViewModelValidator : AbstractValidator<MigrantEditViewModel>
    {
        /// <summary>
        /// WithMessage attaches only to the validator just before it, so in each
        /// NotNull-then-NotEmpty chain a NotNull failure carries the library's default text under
        /// the WithName label; each custom message gets this field's label and a related label as
        /// format arguments.
        /// </summary>
        public MigrantEditViewModelValidator()
        {                      
            // The When covers NotNull as well, so a hidden section never blocks the save.
            RuleFor(viewModel => viewModel.MigrantWorkerStatusId)
                .NotNull()
                .NotEmpty()
                .When(viewModel => viewModel.DisplayMigrant)
                .WithMessage(ValidationResources.ConditionalRequiredField, "Migrant Worker Status", "Homeless Status")
                .WithName("Migrant Worker Status");
            // Status "Y" makes the type required; any other status, such as "N", leaves the type
            // optional.
            RuleFor(viewModel => viewModel.MigrantWorkerTypeId)
                .NotNull()
                .NotEmpty()
                .When(viewModel => viewModel.DisplayMigrant && !string.IsNullOrWhiteSpace(viewModel.MigrantWorkerStatusId) && viewModel.MigrantWorkerStatusId == "Y")
                .WithMessage(ValidationResources.DoubleRequiredField, "Migrant Worker Type", "Migrant Worker Status")
                .WithName("Migrant Worker Type");            
            // Unlike the type rule, this fires for any non-blank status, so choosing "N" still
            // requires the date; CurrentValidator limits the condition to NotEmpty, the only
            // validator in this chain.
            RuleFor(viewModel => viewModel.MigrantWorkerQuestionDate)
                .NotEmpty()                
                .When(viewModel => viewModel.DisplayMigrant && !string.IsNullOrWhiteSpace(viewModel.MigrantWorkerStatusId), ApplyConditionTo.CurrentValidator)
                .WithMessage(ValidationResources.DoubleRequiredField, "Migrant Worker Question Date", "Migrant Worker Status")
                .WithName("Migrant Worker Question Date");

            RuleFor(viewModel => viewModel.HomelessStatusId)
                .NotNull()
                .NotEmpty()
                .When(viewModel => viewModel.DisplayHomeless)
                .WithMessage(ValidationResources.ConditionalRequiredField, "Homeless Status", "Migrant Worker Status")
                .WithName("Homeless Status");            
            RuleFor(viewModel => viewModel.HomelessTypeId)
                .NotNull()
                .NotEmpty()
                .When(viewModel => viewModel.DisplayHomeless && !string.IsNullOrWhiteSpace(viewModel.HomelessStatusId) && viewModel.HomelessStatusId == "Y")
                .WithMessage(ValidationResources.DoubleRequiredField, "Homeless Type", "Homeless Status")
                .WithName("Homeless Type");  
            // Mirrors the migrant question date rule: any non-blank homeless status requires this
            // date.
            RuleFor(viewModel => viewModel.HomelessStatusQuestionDate)
                .NotEmpty()
                .When(viewModel => viewModel.DisplayHomeless && !string.IsNullOrWhiteSpace(viewModel.HomelessStatusId), ApplyConditionTo.CurrentValidator)
                .WithMessage(ValidationResources.DoubleRequiredField, "Homeless Status Question Date", "Homeless Status")
                .WithName("Homeless Status Question Date");
        }
    }
}
