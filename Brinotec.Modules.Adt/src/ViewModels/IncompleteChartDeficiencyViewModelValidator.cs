/*
 * FluentValidation rules for the incomplete-chart deficiency view model. A provider, a chart
 * deficiency and a delinquent date are required, and non-empty comments must be 3–50 characters. A
 * provider/deficiency pair already present in vm.Providers is rejected. The provider and
 * deficiency rules both call DeficiencyAlreadyExists, so the duplicate message appears against
 * both fields.
 */
using System;
using System.Linq;

using AutoMapper;

using FluentValidation;

using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.ViewModels;
using Brinotec.Modules.Adt.Views;

namespace Brinotec.Modules.Adt.ViewModels
{
    public class IncompleteChartDeficiencyViewModelValidator : AbstractValidator<IncompleteChartDeficiencyViewModel>
    {
        public IncompleteChartDeficiencyViewModelValidator()
        {
            // WithName sets "Provider" as the display name used in the messages for this rule.
            RuleFor(viewModel => viewModel.SelectedProvider)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Provider")
                .Must((vm, prov) => !DeficiencyAlreadyExists(vm))
                .WithMessage("Incomplete Chart already contains the selected deficiency for the selected provider");

            RuleFor(viewModel => viewModel.SelectedChartDeficiency)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Chart Deficiency")
                .Must((vm, prov) => !DeficiencyAlreadyExists(vm))
                .WithMessage("Incomplete Chart already contains the selected deficiency for the selected provider");

            RuleFor(viewModel => viewModel.DateDelinquent)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Date Delinquent");

            // When limits the length check to non-empty comments. A null comment passes, "ok" (2
            // characters) fails and "okay" passes.
            RuleFor(viewModel => viewModel.Comments)
                .Length(3, 50)
                .When(vm => !string.IsNullOrEmpty(vm.Comments))
                .WithMessage(ValidationResources.StringRange);

        }

        /// <summary>
        /// Maps the view model into an IncompleteChartProvider with AutoMapper, so a map from this
        /// view model type must be configured.
        /// </summary>
        private static bool DeficiencyAlreadyExists(IncompleteChartDeficiencyViewModel vm)
        {
            bool doesAlreadyExist = false;

            IncompleteChartProvider provider = new IncompleteChartProvider();
            Mapper.Map(vm, provider);
            // The ID is copied after mapping; a blank ID means the entry is new rather than being
            // edited.
            provider.ID = vm.Id;

            // Returns false when either selection is missing, so only the required-field rules
            // report that case.
            if (provider.Provider == null || provider.ChartDeficiency == null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(provider.ID))
            {
                // For a new entry, the first entry with the same provider Id and deficiency ID
                // counts as a duplicate, unless it is vm.StartingDeficiency.
                IncompleteChartProvider existingProvider = vm.Providers.FirstOrDefault(
                    x => x.Provider.Id == provider.Provider.Id && x.ChartDeficiency.ID == provider.ChartDeficiency.ID);

                doesAlreadyExist = existingProvider != null && existingProvider != vm.StartingDeficiency;
            }
            else
            {
                // For an edited entry, the match must be an entry that is not Equals to the mapped
                // one. For example, editing entry A to the pair already held by entry B returns
                // true.
                doesAlreadyExist = vm.Providers.Any(x => !x.Equals(provider) && x.Provider.Id == provider.Provider.Id && x.
                    ChartDeficiency.ID == provider.ChartDeficiency.ID);
            }
            return doesAlreadyExist;
        }
    }
}
