/*
 * Validates the tribal-membership edit form with FluentValidation. The constructor's declarative
 * rules check that a tribe is given, the length of the enrollment number, and the length and
 * format of the two quantum fields. Two custom rules then compare the quantums as numbers. Each
 * custom rule upper-cases both quantums and maps F/FULL to 1.0 and N/NONE to 0.0. It then converts
 * numeric text to a double through IsMathematicalExpression and GetDecimalValue, and returns one
 * ValidationFailure or null. The blood-quantum rule runs only when that field has text, and the
 * tribe-quantum rule runs when either field does, so both rules can report on the same pair of
 * values.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Validators
{
    /// <summary>
    /// TRibalEditViewModel validator.
    /// </summary>
    public class TribalEditViewModelValidator : AbstractValidator<TribalEditViewModel>
    {
        public TribalEditViewModelValidator()
        {
            //input validation
            RuleFor(model => model.OtherTribe).NotEmpty().WithName("Tribe of Membership").WithMessage(ValidationResources.RequiredField);

            // A blank enrollment number passes; only a filled value is held to 1 to 12 characters.
            RuleFor(viewModel => viewModel.TribalEnrollmentNo)
                .Length(1, 12)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.TribalEnrollmentNo))
                .WithName("Tribal Enrollment Number")
                .WithMessage(ValidationResources.StringRange);

            // Both the length and pattern checks are skipped whenever the tribe quantum is blank.
            RuleFor(viewModel => viewModel.TribeQuantum)
                .Length(1, 15)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.TribeQuantum))
                .WithMessage(ValidationResources.StringRange)
                .Matches("^{1}[1-9]{1}[0-9]*/{1}[1-9]{1}[0-9]*$|^FULL$|^F$|^NONE$|^N$|^UNKNOWN$|^UNK$|^UNSPECIFIED$|^UNS$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.TribeQuantum))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Tribe Quantum", "a fraction (ex. 1/1)")
                .WithName("Tribe Quantum");

            // Same length and pattern pair as Tribe Quantum. The pattern is case-sensitive, so
            // "full" fails here even though the custom rules upper-case their input and would
            // treat it as 1.0.
            RuleFor(viewModel => viewModel.IndianBloodQuantum)
                .Length(1, 15)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.IndianBloodQuantum))
                .WithMessage(ValidationResources.StringRange)
                .Matches("^{1}[1-9]{1}[0-9]*/{1}[1-9]{1}[0-9]*$|^FULL$|^F$|^NONE$|^N$|^UNKNOWN$|^UNK$|^UNSPECIFIED$|^UNS$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.IndianBloodQuantum))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Indian Blood Quantum", "a fraction (ex. 1/1)")
                .WithName("Indian Blood Quantum");

            // Custom returns a failure or null; this cross-check runs only when blood quantum has
            // text. Whitespace-only text still gets in and is normalized to an empty string inside
            // the rule.
            this.Custom(viewModel => !string.IsNullOrEmpty(viewModel.IndianBloodQuantum) ? IndianBloodQuantumRule(viewModel.IndianBloodQuantum, viewModel) : null);

            // Runs when either quantum is filled, so a blank tribe quantum beside a numeric blood
            // quantum is still reported.
            this.Custom(viewModel => !string.IsNullOrEmpty(viewModel.TribeQuantum) || !string.IsNullOrEmpty(viewModel.IndianBloodQuantum) ? TribeQuantumRule(viewModel.TribeQuantum, viewModel) : null);
        }

        /// <summary>
        /// Validates the indian blood quantum.
        /// </summary>
        /// <param name="value">the value to validate.</param>
        /// <param name="context">the view model.</param>
        /// <returns>The validation failure for this rule.</returns>
        private static ValidationFailure IndianBloodQuantumRule(string value, TribalEditViewModel context)
        {
            // The branches below are mutually exclusive, so at most one failure is assigned and
            // null means the value passed.
            ValidationFailure failure = null;
            // A value stays null when its text is not numeric after normalization, for example UNK
            // or blank.
            double? indianBloodQuantum = null;
            double? tribeQuantum = null;

            //for validation, translate all F and FULL expressions to decimal equivalent
            var normalizedIndianBloodQuantum = !string.IsNullOrWhiteSpace(value) ? value.ToUpper() : "";
            var normalizedTribeQuantum = !string.IsNullOrWhiteSpace(context.TribeQuantum) ? context.TribeQuantum.ToUpper() : "";

            // F and FULL become "1.0" and N and NONE become "0.0", which the numeric pattern
            // accepts. UNK, UNKNOWN, UNS and UNSPECIFIED stay as text.
            normalizedIndianBloodQuantum = normalizedIndianBloodQuantum == "F" || normalizedIndianBloodQuantum == "FULL" ? "1.0" : normalizedIndianBloodQuantum == "N" || normalizedIndianBloodQuantum == "NONE" ? "0.0" : normalizedIndianBloodQuantum;
            normalizedTribeQuantum = normalizedTribeQuantum == "F" || normalizedTribeQuantum == "FULL" ? "1.0" : normalizedTribeQuantum == "N" || normalizedTribeQuantum == "NONE" ? "0.0" : normalizedTribeQuantum;

            // Example: "3/4" matches and becomes 0.75, while "UNK" does not match and leaves the
            // value null.
            if (IsMathematicalExpression(normalizedIndianBloodQuantum))
            {
                indianBloodQuantum = GetDecimalValue(normalizedIndianBloodQuantum);
            }

            if (IsMathematicalExpression(normalizedTribeQuantum))
            {
                tribeQuantum = GetDecimalValue(normalizedTribeQuantum);
            }

            if (indianBloodQuantum != null)
            {
                // Unparsable text comes back from GetDecimalValue as -1 and is caught by the
                // lower-bound branch.
                if (indianBloodQuantum.Value > 1)
                {
                    failure = new ValidationFailure("IndianBloodQuantum", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Indian Blood Quantum", "1"));
                }
                else if (indianBloodQuantum.Value < 0)
                {
                    failure = new ValidationFailure("IndianBloodQuantum", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Indian Blood Quantum", "0"));
                }
                else if (tribeQuantum != null)
                {
                    // Fails when tribe quantum is above blood quantum while itself lying in 0..1.
                    // A tribe quantum outside 0..1 is left for TribeQuantumRule to report.
                    // Example: blood 1/4 is 0.25 and tribe 1/2 is 0.5, so this fails; equal values
                    // pass.
                    if (!(tribeQuantum.Value <= indianBloodQuantum.Value) && tribeQuantum.Value >= 0 && tribeQuantum.Value <= 1)
                    {
                        failure = new ValidationFailure("IndianBloodQuantum", ValidationResources.RegisterPatientTribeQuantum);
                    }
                }
            }
            else if (tribeQuantum != null)
            {
                // Reached when blood quantum is non-numeric text and tribe quantum is numeric.
                switch (normalizedIndianBloodQuantum)
                {
                    case "UNK":
                    case "UNKNOWN":
                    case "UNS":
                    case "UNSPECIFIED":
                        // An unknown or unspecified blood quantum allows only a zero tribe
                        // quantum. Tribe N maps to 0.0 and passes, while tribe F (1.0) or 1/8
                        // fails.
                        if (tribeQuantum.Value > 0)
                        {
                            failure = new ValidationFailure("IndianBloodQuantum", ValidationResources.RegisterPatientTribeQuantum);
                        }
                        break;
                    // Reached when the value was whitespace only, because normalization turns that
                    // into an empty string.
                    case "":
                    case null:
                        failure = new ValidationFailure("IndianBloodQuantum", string.Format(ValidationResources.DoubleRequiredField, "Indian Blood Quantum", "Tribe Quantum"));
                        break;
                    // Any other non-numeric text, such as a misspelled keyword, is reported as a
                    // format error.
                    default:
                        failure = new ValidationFailure("IndianBloodQuantum", string.Format(ValidationResources.MatchesValidationFormat, "Indian Blood Quantum", "a fraction (ex. 1/1)"));
                        break;
                }
            }

            return failure;
        }

        /// <summary>
        /// Validates the tribe quantum.
        /// </summary>
        /// <param name="value">the value to validate.</param>
        /// <param name="context">the view model.</param>
        /// <returns>The validation failure for this rule.</returns>
        private static ValidationFailure TribeQuantumRule(string value, TribalEditViewModel context)
        {
            // Mirrors IndianBloodQuantumRule with the roles swapped, but its text-handling check
            // below is a separate if rather than an else.
            ValidationFailure failure = null;
            double? indianBloodQuantum = null;
            double? tribeQuantum = null;

            //for validation, translate all F and FULL expressions to decimal equivalent
            var normalizedIndianBloodQuantum = !string.IsNullOrWhiteSpace(context.IndianBloodQuantum) ? context.IndianBloodQuantum.ToUpper() : "";
            var normalizedTribeQuantum = !string.IsNullOrWhiteSpace(value) ? value.ToUpper() : "";

            normalizedIndianBloodQuantum = normalizedIndianBloodQuantum == "F" || normalizedIndianBloodQuantum == "FULL" ? "1.0" : normalizedIndianBloodQuantum == "N" || normalizedIndianBloodQuantum == "NONE" ? "0.0" : normalizedIndianBloodQuantum;
            normalizedTribeQuantum = normalizedTribeQuantum == "F" || normalizedTribeQuantum == "FULL" ? "1.0" : normalizedTribeQuantum == "N" || normalizedTribeQuantum == "NONE" ? "0.0" : normalizedTribeQuantum;

            if (IsMathematicalExpression(normalizedIndianBloodQuantum))
            {
                indianBloodQuantum = GetDecimalValue(normalizedIndianBloodQuantum);
            }

            if (IsMathematicalExpression(normalizedTribeQuantum))
            {
                tribeQuantum = GetDecimalValue(normalizedTribeQuantum);
            }

            if (tribeQuantum != null)
            {
                // Bounds are checked before the comparison, so an out-of-range tribe quantum
                // reports only the range message.
                if (tribeQuantum.Value > 1)
                {
                    failure = new ValidationFailure("TribeQuantum", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Tribe Quantum", "1"));
                }
                else if (tribeQuantum.Value < 0)
                {
                    failure = new ValidationFailure("TribeQuantum", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Tribe Quantum", "0"));
                }
                else if (indianBloodQuantum != null)
                {
                    // Both values are non-null here, so the lifted comparison behaves like a plain
                    // double comparison. Example: tribe 1/2 against blood 1/4 gives 0.5 > 0.25 and
                    // fails.
                    if (tribeQuantum > indianBloodQuantum)
                    {
                        failure = new ValidationFailure("TribeQuantum", ValidationResources.RegisterPatientTribeQuantum);
                    }
                }
            }

            // Covers a tribe quantum that is blank or non-numeric while blood quantum is numeric.
            if (tribeQuantum == null && indianBloodQuantum != null)
            {
                switch (normalizedTribeQuantum)
                {
                    // A blank or whitespace-only tribe quantum beside a numeric blood quantum is
                    // treated as a format error.
                    case "":
                    case null:
                        failure = new ValidationFailure("TribeQuantum", string.Format(ValidationResources.MatchesValidationFormat, "Tribe Quantum", "a fraction (ex. 1/1)"));
                        break;
                    // Unknown-style keywords are accepted against any numeric blood quantum.
                    case "UNK":
                    case "UNKNOWN":
                    case "UNS":
                    case "UNSPECIFIED":
                    case "N":
                    case "NONE":
                    case "F":
                    case "FULL":
                        break;
                    default:
                        // Any other text fails, and this message adds the upper limit of one to
                        // the format hint.
                        failure = new ValidationFailure("TribeQuantum", string.Format(ValidationResources.MatchesValidationFormat, "Tribe Quantum", "a fraction (ex. 1/1) and must be less than or equal to one."));
                        break;
                }
            }

            return failure;
        }

        /// <summary>
        /// Determines whether the quantum given is a Mathematical Expression.
        /// </summary>
        /// <param name="quantum">The quantum to check.</param>
        /// <returns>
        ///   <c>true</c> if [is mathematical expression] [the specified quantum]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsMathematicalExpression(string quantum)
        {
            // The first alternative accepts digits with an optional slash and optional trailing
            // digits (3, 3/4, 3/). The second accepts any text with one dot (1.0, .5, even a lone
            // dot). An empty string matches neither.
            var regex = new Regex(@"^\d+\/?\d*$|^\d*\.\d*$");
            return regex.IsMatch(quantum);
        }

        /// <summary>
        /// Gets the decimal value based on the quantum where the quantum is expressed in a mathematical expression.
        /// </summary>
        /// <param name="quantum">The quantum to get from.</param>
        /// <returns>The decimal value of the mathmatical expression.</returns>
        private static double GetDecimalValue(string quantum)
        {
            // RemoveEmptyEntries turns "3/" into a single part, so it is read as the whole number
            // 3 rather than as a fraction.
            var splitQuantum = quantum.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (splitQuantum.Count() == 2)
            {
                double top = 0;
                double bottom = 0;
                // Double division does not throw. A nonzero numerator over a zero denominator
                // gives positive infinity, which the callers report as greater than 1.
                if (double.TryParse(splitQuantum[0], out top) && double.TryParse(splitQuantum[1], out bottom))
                {
                    return top / bottom;
                }
            }

            //in case it's an integer and not a fraction.
            if (splitQuantum.Count() == 1)
            {
                // Decimal forms such as "1.0", produced from F or FULL, and ".5" also arrive on
                // this single-part path.
                double integer = 0;
                if (double.TryParse(splitQuantum[0], out integer))
                {
                    return integer;
                }
            }

            // Text that does not parse, such as a lone ".", returns -1, which the callers report
            // as below 0.
            return -1;
        }
    }
}
