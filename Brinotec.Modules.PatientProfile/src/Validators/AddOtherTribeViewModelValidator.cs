/*
 * Validates the other-tribe entry with FluentValidation. Both fields are required, and the quantum
 * must match a fraction or keyword pattern. A custom rule then turns the quantum into a number and
 * keeps it within 0 to 1, so one input can fail both checks.
 */
using System;
using System.Text.RegularExpressions;

using FluentValidation;
using FluentValidation.Results;

using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class AddOtherTribeViewModelValidator : AbstractValidator<AddOtherTribeViewModel>
    {
        public AddOtherTribeViewModelValidator()
        {
            this.RuleFor(viewModel => viewModel.OtherTribe).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Other Tribe");
            RuleFor(viewModel => viewModel.TribeQuantum).NotEmpty().WithMessage(ValidationResources.RequiredField).Matches(@"^{1}[1-9]{1}[0-9]*/{1}[1-9]{1}[0-9]*$|^FULL$|^F$|^NONE$|^N$|^UNKNOWN$|^UNK$|^UNSPECIFIED$|^UNS$").WithMessage(ValidationResources.MatchesValidationFormat, "Tribe Quantum", "a fraction (ex. 1/1)").WithName("Tribe Quantum");
            // TribeQuantumRule returns null for an acceptable quantum, and only a non-null result
            // is added as a failure.
            this.Custom(viewModel => TribeQuantumRule(viewModel.TribeQuantum));
        }

        private static ValidationFailure TribeQuantumRule(string quantum)
        {
            var response = default(ValidationFailure);
            var value = default(double?);

            var computedQuantum = !string.IsNullOrWhiteSpace(quantum) ? quantum.ToUpper() : string.Empty;
            // The full and none keywords become decimal strings so they take the numeric bounds
            // check; for example, "f" becomes "F", then "1.0", which parses to 1.
            computedQuantum = (computedQuantum == "F" || computedQuantum == "FULL") ? "1.0" : ((computedQuantum == "N" || computedQuantum == "NONE") ? "0.0" : computedQuantum);

            // Only digit fractions and decimals are parsed, and any other text leaves value null.
            if(IsMathematicalExpression(computedQuantum))
            {
                value = GetDecimalValue(computedQuantum);
            }

            if (value != null)
            {
                
                // For example, "5/4" parses to 1.25 and fails this upper bound, while "3/4" gives
                // 0.75 and passes.
                if(value.Value > 1)
                {
                    response = new ValidationFailure("TribeQuantum", String.Format(ValidationResources.ValueLessThanOrEqualTo, "Tribe Quantum", "1"));
                }
                if(value.Value < 0)
                {
                    response = new ValidationFailure("TribeQuantum", String.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Tribe Quantum", "0"));
                }
               
            }
            else if(computedQuantum != "UNKNOWN" && computedQuantum != "UNK" && computedQuantum != "UNSPECIFIED" && computedQuantum != "UNS")
            {
                // Text that is not numeric and is not an unknown or unspecified keyword gets the
                // same format message as the pattern rule.
                response = new ValidationFailure("TribeQuantum", String.Format(ValidationResources.MatchesValidationFormat, "Tribe Quantum", "a fraction (ex. 1/1)"));
            }
            
            return response;
        }

        private static bool IsMathematicalExpression(string quantum)
        {
            return Regex.IsMatch(quantum, @"^\d+\/?\d*$|^\d*\.\d*$");
        }

        private static double GetDecimalValue(string quantum)
        {
            // RemoveEmptyEntries drops empty parts, so "3/" gives one entry and is read as the
            // whole number 3.
            var values = quantum.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            if(values.Length == 2)
            {
                double numerator;
                // The TryParse results are not checked, so a part that fails to parse counts as 0.
                Double.TryParse(values[0], out numerator);
                double denominator;
                Double.TryParse(values[1], out denominator);
                return (numerator / denominator);
            }
            else if(values.Length == 1)
            {
                double whole;
                Double.TryParse(values[0], out whole);
                return whole;
            }

            return -1;
        }
    }
}
