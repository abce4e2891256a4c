/*
 * Validates a patient-registration view model with FluentValidation. The constructor declares
 * per-field rules for names, SSN or a reason for its absence, health record number, dates,
 * demographic ids, address and phone lengths, and tribal fields. It then adds custom rules that
 * cross-check the blood quantum against the tribe quantum and check the race and ethnicity
 * selections. Both quantum rules follow one path: map F/FULL and N/NONE to 1.0 and 0.0, test the
 * text with IsMathematicalExpression, turn it into a number with GetDecimalValue, then compare
 * within 0 to 1. AddRequiredRules adds race and ethnicity presence rules from site settings to the
 * same rule set, so it has to run before the validator is used.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.ViewModels;
using Brinotec.Modules.PatientProfile.Resources;

namespace Brinotec.Modules.PatientProfile.Validators
{
    public class RegisterPatientViewModelValidator : AbstractValidator<RegisterPatientViewModel>
    {
        /// <summary>
        /// First Name must be 1 to 28 ASCII letters, apostrophes or hyphens, so "O'Neil" and
        /// "Mary-Ann" pass, while "Anne Marie" (space) or "J2" fails.
        /// </summary>
        public RegisterPatientViewModelValidator()
        {
            // NAME

            RuleFor(viewModel => viewModel.FirstName)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .Length(1, 28)
                .WithMessage(ValidationResources.RequiredStringRange)
                .Matches("^[a-zA-Z'-]{1,28}$")
                .WithMessage(ValidationResources.MatchesValidationFormat, "First Name", "a name without any numbers or special characters, and a maximum length of 28 characters.")
                .WithName("First Name");

            // Last Name allows the same characters as First Name plus a space, so "Van Buren"
            // passes here but would fail as a first name.
            RuleFor(viewModel => viewModel.LastName)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .Length(1, 28)
                .WithMessage(ValidationResources.RequiredStringRange)
                .Matches("^[a-zA-Z '-]{1,28}$")
                .WithMessage(ValidationResources.MatchesValidationFormat, "Last Name", "a name without any numbers or special characters, and a maximum length of 28 characters.")
                .WithName("Last Name");

            // The When guards only the Length check, but the Matches check still accepts an empty
            // value through its zero-length repetition. Once a value is given, Length holds it to
            // 25 characters, below the pattern's own limit of 27.
            RuleFor(viewModel => viewModel.MiddleInitial)
                .Length(1, 25)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.MiddleInitial))
                .WithMessage(ValidationResources.StringRange)
                .Matches("^[a-zA-Z'-]{0,27}$")
                .WithMessage(ValidationResources.MatchesValidationFormat, "Middle Name", "a name without any numbers or special characters, and a maximum length of 25 characters.")
                .WithName("Middle Name");

            // Suffix is checked only when it has text, and it allows up to 10 letters, apostrophes
            // or hyphens, so "Jr" and "III" pass but "Jr." fails on the period.
            RuleFor(viewModel => viewModel.Suffix)
                .Matches("^[a-zA-Z'-]{0,10}$")
                .When(viewModel=>!string.IsNullOrEmpty(viewModel.Suffix))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Suffix")
                .WithName("Suffix");

            // SSN
            RuleFor(viewModel => viewModel.SocialSecurityNumber)
                .NotEmpty()
                .When(viewModel=> string.IsNullOrEmpty(viewModel.ReasonForNoSsnId))
                .WithMessage(ValidationResources.ConditionalRequiredField, "SSN", "Reason for no SSN")
                .WithName("Social Security Number");

            // The SSN rule above and the ReasonForNoSsnId rule below together require at least one
            // of the two, and both fail when both are empty. The format has three alternatives:
            // nine digits with optional space or dash separators whose first digit is 0-8 and that
            // do not start with 666 (e.g. "123-45-6789"); any nine digits ending in P (e.g.
            // "912345678P"); or a lone "P".
            RuleFor(viewModel => viewModel.SocialSecurityNumber)
                .Matches(@"^(?!666)([0-8]\d{2})([ -]?)\d\d([ -]?)\d{4}$|^([0-9]\d{2})([ -]?)\d\d([ -]?)\d{4}P$|^P$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.SocialSecurityNumber))
                .WithMessage(ValidationResources.MatchesValidationFormat, "SSN", "a 9 digit numeric value (123-45-6789)")
                .WithName("Social Security Number");

            // If SSN is empty, then reason for no SSN is required.
            RuleFor(viewModel => viewModel.ReasonForNoSsnId)
                .NotEmpty()
                .When(viewModel => string.IsNullOrEmpty(viewModel.SocialSecurityNumber))
                .WithMessage(ValidationResources.ConditionalRequiredField, "Reason for no SSN", "SSN")
                .WithName("Reason For No SSN");

            // HEALTH

            RuleFor(viewModel => viewModel.HealthRecordNumber)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .Matches("^(T\\d{5}|\\d{1,6})$") // 12345 OR T12345
                .WithMessage(ValidationResources.MatchesValidationFormat, "Health Record Number", "12345 Or T12345")
                .WithName("Health Record Number");

            // DEMOGRAPHICS

            RuleFor(viewModel => viewModel.DateOfBirth)
                .GreaterThan(new System.DateTime(1870, 12, 31))
                .WithMessage(ValidationResources.DateRangeLessToday, "Date of Birth", "12/31/1870")
                .LessThanOrEqualTo(System.DateTime.Today)
                .WithMessage(ValidationResources.DateRangeLessToday, "Date of Birth", System.DateTime.Today.ToShortDateString())
                .WithName("Date of Birth");

            // These id fields use NotEmpty, which fails on null, on an empty or whitespace string,
            // and on a type's default value.
            RuleFor(viewModel => viewModel.GenderId)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Birth Sex");

            RuleFor(viewModel => viewModel.MaritalStatusId)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Marital Status");

            // BeneficiaryId also drives EnsureNative, where the value "1" makes Indian Blood
            // Quantum required.
            RuleFor(viewModel => viewModel.BeneficiaryId)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Classification/Benificiary");

            RuleFor(viewModel => viewModel.EligibilityStatusId)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Eligibility Status");

            // Primary Language is always required by this rule, apart from the "PRIMARY LANGUAGE"
            // site setting handled in AddRequiredRules, which adds nothing.
            RuleFor(viewModel => viewModel.PrimaryLanguage)
                .NotNull()
                .WithMessage(ValidationResources.RequiredField)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Primary Language");

            // PLACE OF BIRTH

            RuleFor(viewModel => viewModel.PlaceOfBirthCity)
                .Length(2, 20)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.PlaceOfBirthCity))
                .WithMessage(ValidationResources.StringRange)
                .WithName("City of Birth");

            // PRESENT ADDRESS

            RuleFor(viewModel => viewModel.StreetAddress)
                .Length(3, 35)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.StreetAddress))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Street Address");

            // Like the birth city and street rules above, this checks only the length of non-empty
            // text, so a blank City passes.
            RuleFor(viewModel => viewModel.City)
                .Length(2, 15)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.City))
                .WithMessage(ValidationResources.StringRange)
                .WithName("City");

            // The pattern accepts 5 or 9 digits written back to back: "12345" and "123456789"
            // pass, but "12345-6789" fails because the pattern has no hyphen.
            RuleFor(viewModel => viewModel.ZipCode)
                .Matches("^[0-9]{5}(?:[0-9]{4})?$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.ZipCode))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Zip Code", "a 5 digit or 9 digit numeric value (12345) or (12345-6789)")
                .WithName("Zip Code");

            // Foreign Zip Code is checked only for length (3 to 15 characters of any kind), and
            // nothing here ties it to ZipCode, so both may be filled.
            RuleFor(viewModel => viewModel.NonUsZipCode)
                .Length(3, 15)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.NonUsZipCode))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Foreign Zip Code");

            RuleFor(viewModel => viewModel.CurrentCommunity)
                .NotEmpty()
                .WithMessage(ValidationResources.RequiredField)
                .WithName("Present Residence Community");

            // DateTime.Today is read once, when the validator is constructed. This upper bound,
            // and the Date of Birth bound and its message date above, stay fixed for as long as
            // the instance is kept.
            RuleFor(viewModel => viewModel.PresentCommunityjoiningDate)
                .GreaterThan(new System.DateTime(1870, 12, 31))
                .WithMessage(ValidationResources.DateRangeLessToday, "Community joining date", "12/31/1870")
                .LessThanOrEqualTo(System.DateTime.Today)
                .WithMessage(ValidationResources.DateRangeLessToday, "Community joining date", "12/31/1870")
                .WithName("Present Community Joining Date");

            RuleFor(viewModel => viewModel.LocationOfHome)
                .Length(3, 100)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.LocationOfHome))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Location of Home");

            // The phone rules check only length, not characters, so any 4 to 20 characters pass,
            // letters included.
            RuleFor(viewModel => viewModel.ResidencePhone)
                .Length(4, 20)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.ResidencePhone))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Residence Phone");

            RuleFor(viewModel => viewModel.WorkPhone)
                .Length(4, 20)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.WorkPhone))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Work Phone");

            // AI/AN
            RuleFor(viewModel => viewModel.IndianBloodQuantum)
                .Length(1, 15)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.IndianBloodQuantum))
                .WithMessage(ValidationResources.StringRange)
                .Matches(@"^{1}[1-9]{1}[0-9]*/{1}[1-9]{1}[0-9]*$|^FULL$|^F$|^NONE$|^N$|^UNKNOWN$|^UNK$|^UNSPECIFIED$|^UNS$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.IndianBloodQuantum))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Indian Blood Quantum", "a fraction (ex. 1/1)")
                .NotEmpty()
                .When(viewModel => viewModel.SelectedTribe != null)
                .WithMessage(ValidationResources.DoubleRequiredField, "Indian Blood Quantum", "Tribe Of Membership")
                .WithName("Indian Blood Quantum");

            // A tribe is required as soon as either quantum has text. IsNullOrEmpty is used here,
            // so a whitespace-only quantum also triggers the rule.
            RuleFor(viewModel => viewModel.SelectedTribe)
                .NotEmpty()
                .When(viewModel => !string.IsNullOrEmpty(viewModel.IndianBloodQuantum) || !string.IsNullOrEmpty(viewModel.TribeQuantum))
                .WithMessage(ValidationResources.DoubleRequiredField, "Tribe of Membership", "Any Quantum")
                .WithName("Tribe of Membership");

            // The pattern, shared with Indian Blood Quantum, accepts a fraction whose two parts
            // start with 1-9 ("1/2", "3/16"; "0/1" and "01/2" fail) or one of the uppercase words
            // listed. The match is case-sensitive, so "full" fails here even though the custom
            // quantum rules uppercase it and read it as 1.0.
            RuleFor(viewModel => viewModel.TribeQuantum)
                .NotEmpty()
                .When(viewModel => !string.IsNullOrWhiteSpace( viewModel.IndianBloodQuantum ) || viewModel.SelectedTribe != null)
                .WithMessage(ValidationResources.DoubleRequiredField, "Tribe Quantum", "Indian Blood Quantum")
                .Length(1, 15)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.TribeQuantum))
                .WithMessage(ValidationResources.StringRange)
                .Matches(@"^{1}[1-9]{1}[0-9]*/{1}[1-9]{1}[0-9]*$|^FULL$|^F$|^NONE$|^N$|^UNKNOWN$|^UNK$|^UNSPECIFIED$|^UNS$")
                .When(viewModel => !string.IsNullOrEmpty(viewModel.TribeQuantum))
                .WithMessage(ValidationResources.MatchesValidationFormat, "Tribe Quantum", "a fraction (ex. 1/1)")
                .WithName("Tribe Quantum");

            // Tribal Enrollment Number is checked only for length and only when present.
            RuleFor(viewModel => viewModel.TribalEnrollmentNumber)
                .Length(1, 12)
                .When(viewModel => !string.IsNullOrEmpty(viewModel.TribalEnrollmentNumber))
                .WithMessage(ValidationResources.StringRange)
                .WithName("Tribal Enrollment Number");

            // NATIVE
            this.Custom(viewModel => EnsureNative(viewModel.IndianBloodQuantum, viewModel));

            //Indian Blood Quantum Logic
            this.Custom(viewmodel =>
            {
                // Null or empty skips the custom blood quantum check, but a whitespace-only value
                // goes through, and IndianBloodQuantumRule then treats it as blank.
                if (string.IsNullOrEmpty(viewmodel.IndianBloodQuantum))
                    return null;
                return IndianBloodQuantumRule(viewmodel.IndianBloodQuantum, viewmodel);
            });

            // Tribe Quantum Logic
            this.Custom(viewModel =>
            {
                // This runs when either quantum has text. A numeric blood quantum with a blank
                // tribe quantum therefore reaches TribeQuantumRule, which reports a TribeQuantum
                // format failure (e.g. "1/2" with nothing beside it).
                if (string.IsNullOrEmpty(viewModel.TribeQuantum) && string.IsNullOrEmpty(viewModel.IndianBloodQuantum))
                    return null;

                return TribeQuantumRule(viewModel.TribeQuantum, viewModel);
            });
            // These two rules are registered for every instance, and they need RaceList,
            // SelectedRaceList, EthnicityList and SelectedEthnicityList to be non-null, because
            // LINQ Join and GroupBy throw ArgumentNullException on a null source.
            this.Custom(ValidateMultipleRaceInfo);
            this.Custom(ValidateMultipleEthncityInfo);
        }

        private static ValidationFailure EnsureNative(string value, RegisterPatientViewModel ctx)
        {
            // A null BeneficiaryId is coalesced to empty and passes. Only the exact string "1"
            // with a null or empty quantum fails, and a whitespace-only quantum counts as given
            // here.
            return (ctx.BeneficiaryId ?? string.Empty) == "1" && string.IsNullOrEmpty(value)
                ? new ValidationFailure("IndianBloodQuantum", ValidationResources.RegisterPatientIndianBloodQuantumNative)
                : null;
        }

        /// <summary>
        /// Checks the blood quantum's own range and then its relation to the tribe quantum,
        /// returning at most one failure keyed "IndianBloodQuantum". The tribe quantum's own range
        /// errors are left to TribeQuantumRule.
        /// </summary>
        private static ValidationFailure IndianBloodQuantumRule(string value, RegisterPatientViewModel context)
        {
            ValidationFailure errorCode = null;
            double? decimalValue = null;
            double? decimalValue2 = null;

            // Uppercasing lets lower-case words such as "full" or "unk" match the comparisons
            // below, and whitespace-only input becomes empty.
            string indianBloodQuantumValue = !string.IsNullOrWhiteSpace(value) ? value.ToUpper() : string.Empty;
            string tribeQuantumValue = !string.IsNullOrWhiteSpace(context.TribeQuantum) ? context.TribeQuantum.ToUpper() : string.Empty;

            // Mapping the words to "1.0" and "0.0" sends them down the numeric path: "F" becomes
            // "1.0", which passes IsMathematicalExpression and parses to 1.0.
            indianBloodQuantumValue = (indianBloodQuantumValue == "F" || indianBloodQuantumValue == "FULL") ? "1.0" :
                ((indianBloodQuantumValue == "N" || indianBloodQuantumValue == "NONE") ? "0.0" : indianBloodQuantumValue);

            tribeQuantumValue = (tribeQuantumValue == "F" || tribeQuantumValue == "FULL") ? "1.0" :
                ((tribeQuantumValue == "N" || tribeQuantumValue == "NONE") ? "0.0" : tribeQuantumValue);

            // Only text matching the numeric pattern gets a number. Words such as "UNK" or other
            // text leave decimalValue null and fall to the else branch.
            if (IsMathematicalExpression(indianBloodQuantumValue))
            {
                decimalValue = GetDecimalValue(indianBloodQuantumValue);
            }

            if (IsMathematicalExpression(tribeQuantumValue))
            {
                decimalValue2 = GetDecimalValue(tribeQuantumValue);
            }

            if (decimalValue != null)
            {
                // The value must lie in 0 to 1. For example, "3/2" gives 1.5 and fails as above 1,
                // "1/0" gives positive infinity and fails the same way, and "." gives
                // GetDecimalValue's -1 and fails as below 0.
                if (decimalValue.Value > 1)
                    errorCode = new ValidationFailure("IndianBloodQuantum", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Indian Blood Quantum", "1"));
                else if (decimalValue.Value < 0)
                    errorCode = new ValidationFailure("IndianBloodQuantum", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Indian Blood Quantum", "0"));
                else
                {
                    if (decimalValue2 != null)
                    {
                        // The comparison runs only when the tribe value is itself in range. For
                        // example, blood "1/2" (0.5) with tribe "3/4" (0.75) fails, while tribe
                        // "1/4" or an equal "2/4" passes.
                        if (decimalValue2.Value > decimalValue.Value && decimalValue2.Value >= 0 && decimalValue2.Value <= 1) // The tribe quantum may not exceed the blood quantum
                            errorCode = new ValidationFailure("IndianBloodQuantum", ValidationResources.RegisterPatientTribeQuantum);
                    }
                }
            }
            else
            {
                // If the IBQ is stated to have unknown quantum, then the Tribe Quantum must be 0 as well.
                if (decimalValue2 != null)
                {
                    // Here the blood quantum is not numeric but the tribe quantum is. The unknown
                    // or unspecified words allow only a tribe value of 0, so "UNK" with "1/4"
                    // fails but "UNK" with "NONE" passes. A whitespace-only blood quantum gets the
                    // both-required message, and any other text such as "HALF" gets the format
                    // message.
                    switch (indianBloodQuantumValue)
                    {
                        case "UNK":
                        case "UNKNOWN":
                        case "UNS":
                        case "UNSPECIFIED":
                            if (decimalValue2.Value > 0)
                            {
                                errorCode = new ValidationFailure("IndianBloodQuantum", ValidationResources.RegisterPatientTribeQuantum);
                            }
                            break;
                        case "":
                        case null:
                            errorCode = new ValidationFailure("IndianBloodQuantum", string.Format(ValidationResources.DoubleRequiredField, "Indian Blood Quantum", "Tribe Quantum"));
                            break;
                        default:
                            errorCode = new ValidationFailure("IndianBloodQuantum", string.Format(ValidationResources.MatchesValidationFormat, "Indian Blood Quantum", "a fraction (ex. 1/1)"));
                            break;
                    }
                }
            }

            // Null means pass, which also covers the case where neither quantum is numeric.
            return errorCode;
        }

        /// <summary>
        /// Mirrors IndianBloodQuantumRule from the tribe side, keyed "TribeQuantum". It checks the
        /// tribe value's range first and then its relation to a numeric blood quantum.
        /// </summary>
        private static ValidationFailure TribeQuantumRule(string value, RegisterPatientViewModel context)
        {
            ValidationFailure errorCode = null;
            double? decimalValue = null;
            double? decimalValue2 = null;
            string indianBloodQuantumValue = !string.IsNullOrWhiteSpace(context.IndianBloodQuantum) ? context.IndianBloodQuantum.ToUpper() : string.Empty;
            string tribeQuantumValue = !string.IsNullOrWhiteSpace(value) ? value.ToUpper() : string.Empty;

            indianBloodQuantumValue = (indianBloodQuantumValue == "F" || indianBloodQuantumValue == "FULL") ? "1.0" :
                ((indianBloodQuantumValue == "N" || indianBloodQuantumValue == "NONE") ? "0.0" : indianBloodQuantumValue);

            tribeQuantumValue = (tribeQuantumValue == "F" || tribeQuantumValue == "FULL") ? "1.0" :
                ((tribeQuantumValue == "N" || tribeQuantumValue == "NONE") ? "0.0" : tribeQuantumValue);

            if (IsMathematicalExpression(indianBloodQuantumValue))
            {
                decimalValue = GetDecimalValue(indianBloodQuantumValue);
            }

            if (IsMathematicalExpression(tribeQuantumValue))
            {
                decimalValue2 = GetDecimalValue(tribeQuantumValue);
            }

            if (decimalValue2 != null)
            {
                // The tribe value must lie in 0 to 1, e.g. "5/4" (1.25) fails as above 1.
                if (decimalValue2.Value > 1)
                    errorCode = new ValidationFailure("TribeQuantum", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Tribe Quantum", "1"));
                else if (decimalValue2.Value < 0)
                    errorCode = new ValidationFailure("TribeQuantum", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Tribe Quantum", "0"));
                else
                {
                    if (decimalValue != null)
                    {
                        // The same relation is checked in IndianBloodQuantumRule, so a tribe value
                        // above the blood value can produce a failure under each key. For example,
                        // tribe "FULL" (1.0) against blood "1/2" fails here.
                        if (decimalValue2 > decimalValue) // The tribe quantum may not exceed the blood quantum
                            errorCode = new ValidationFailure("TribeQuantum", ValidationResources.RegisterPatientTribeQuantum);
                    }
                }
            }

            // This block and the one above are exclusive, since one needs decimalValue2 null and
            // the other non-null, so at most one failure is set. It handles a numeric blood
            // quantum paired with a non-numeric tribe value.
            if(decimalValue2 == null && decimalValue != null)
            {
                switch(tribeQuantumValue)
                {
                    // A blank or whitespace-only tribe quantum beside a numeric blood quantum is
                    // reported as a format failure.
                    case null:
                    case "":
                        errorCode = new ValidationFailure("TribeQuantum", string.Format(ValidationResources.MatchesValidationFormat, "Tribe Quantum", "a fraction (ex. 1/1)"));
                        break;
                    case "N":
                    case "F":
                    case "NONE":
                    case "FULL":
                    // The unknown or unspecified words are accepted beside any numeric blood
                    // quantum.
                    case "UNK":
                    case "UNKNOWN":
                    case "UNS":
                    case "UNSPECIFIED":
                        break;
                    // Any other text, such as "HALF" or "1/2.5", gets the format message.
                    default:
                        errorCode = new ValidationFailure("TribeQuantum", string.Format(ValidationResources.MatchesValidationFormat, "Tribe Quantum", "a fraction (ex. 1/1) and must be less than or equal to one."));
                        break;
                }
            }
            
            return errorCode;
        }

        private static bool IsMathematicalExpression(string quantum)
        {
            // The first alternative takes digits with an optional single slash and optional
            // trailing digits ("3/4", "12", "5/"). The second takes a decimal with optional digits
            // on either side ("1.0", ".5", even "."). An empty string, "-1" and "1/2.5" do not
            // match. Callers pass empty instead of null because Regex.IsMatch throws on null.
            return Regex.IsMatch(quantum, @"^\d+\/?\d*$|^\d*\.\d*$");
        }

        private static double GetDecimalValue(string quantum)
        {
            // Splitting on the slash with RemoveEmptyEntries turns "3/4" into two parts and "5/"
            // into one part ("5"). A trailing slash is therefore read as a whole number.
            var expressionValues = quantum.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            double value, denominator;
            if (expressionValues.Length == 2
                && double.TryParse(expressionValues[0], out value)
                && double.TryParse(expressionValues[1], out denominator))
            {
                // This is double division: "3/4" gives 0.75, and a zero denominator gives infinity
                // instead of throwing. TryParse without a culture argument reads numbers in the
                // current culture's format.
                return value / denominator;
            }

            if (expressionValues.Length == 1 && double.TryParse(expressionValues[0], out value))
            {
                return value;
            }

            // The -1 result (e.g. for ".", where TryParse fails) lands in the callers' below-0
            // branch.
            return -1;
        }

        /// <summary>
        /// Adds rules to this instance after construction, based on site settings. Each call
        /// registers its rules again, so calling it twice, or listing a name twice, makes the same
        /// failure appear twice.
        /// </summary>
        public void AddRequiredRules(IEnumerable<MandatoryFieldsSite> mandatoryFields)
        {
            // Flattens every site's RequiredFieldName entries, keeps those marked Required that
            // have non-blank names, and normalizes each name. For example, " race " becomes
            // "RACE".
            var requiredfields = mandatoryFields.SelectMany(mandatoryField => mandatoryField.RequiredFieldName, (mandatoryField, fieldName) => new { mandatoryField, fieldName })
                        .Where(c => c.fieldName.Required
                            && !string.IsNullOrWhiteSpace(c.fieldName.RequiredField))
                        .Select(c => c.fieldName.RequiredField.Trim().ToUpper());

            foreach (var requiredfield in requiredfields)
            {

                // Only "ETHNICITY INFORMATION" and "RACE" add a rule. Every other name, listed or
                // not, is accepted and adds nothing.
                switch (requiredfield)
                {
                    case "ETHNICITY INFORMATION":
                        this.Custom(ValidateEthnicityInfo);
                        break;
                    case "RACE":
                        this.Custom(ValidateRaceInfo);
                        break;
                    case "PRIMARY LANGUAGE":
                        break;
                    case "PREFERRED LANGUAGE":
                        break;
                    case "ASSIGN BENEFITS OBTAINED DATE":
                        break;
                    case "RELEASE OF INFORMATION":
                        break;
                    case "EMPLOYER NAME":
                        break;
                    case "EMPLOYMENT STATUS":
                        break;
                    case "SSN":
                        break;
                    case "MAILING ADDRESS-STREET":
                        break;
                    case "MAILING ADDRESS-CITY":
                        break;
                    case "MAILING ADDRESS-ZIP":
                        break;
                    case "HOME PHONE":
                        break;
                    case "MAILING ADDRESS-STATE":
                        break;
                    case "STATE":
                        break;
                    case "ZIP CODE":
                        break;
                    case "CITY":
                        break;
                    case "STREET ADDRESS [LINE 1]":
                        break;
                    default:
                        break;
                }
            }

        }
               
        private static ValidationFailure ValidateRaceInfo(RegisterPatientViewModel viewModel)
        {
            // A null or empty selection passes, so this rule fails only when rows exist and none
            // of them has a RaceId. A single row with an id is enough to pass.
            if (viewModel.SelectedRaceList != null && viewModel.SelectedRaceList.Count > 0)
            {
                var raceExists = viewModel.SelectedRaceList.All(x => string.IsNullOrEmpty(x.RaceId));

                if (raceExists)
                {
                    return new ValidationFailure(viewModel.EntityErrorIdentifier, "Race is a required field.");  
                }
            }
            return null;
        }

        private static ValidationFailure ValidateMultipleRaceInfo(RegisterPatientViewModel viewModel)
        {
            // Join keeps the catalogue entries whose Id matches a selected RaceId. If any of them
            // has code "0000-0" or "9999-4" and more than one row is selected, the rule fails. For
            // example, selecting a "9999-4" race together with any other row fails.
            if (viewModel.RaceList.Join(viewModel.SelectedRaceList, raceList => raceList.Id, selected => selected.RaceId, (raceList, selected) => raceList).Count(y => (y.Code == "0000-0" || y.Code == "9999-4")) > 0
                && viewModel.SelectedRaceList.Count > 1)
            {
                return new ValidationFailure(viewModel.EntityErrorIdentifier, "If race is unknown or declined to answer, no other race can be selected.");
            }

            // Grouping by RaceId and skipping the first item of each group leaves only repeats.
            // Ids ["5","5","7"] leave ["5"] and fail, and two rows with the same blank id also
            // count as a repeat.
            var duplicateRace = viewModel.SelectedRaceList.GroupBy(x => x.RaceId).Select(grp => grp.Skip(1)).SelectMany(x => x);
            if (duplicateRace != null && duplicateRace.Any())
            {
                return new ValidationFailure(viewModel.EntityErrorIdentifier, "You cannot have the same race listed more than once.");
            }
            return null;
        }

        private static ValidationFailure ValidateEthnicityInfo(RegisterPatientViewModel viewModel)
        {
            // Same presence rule as ValidateRaceInfo, applied to EthnicityId: a null or empty list
            // passes, and the rule fails only when every row lacks an id.
            if (viewModel.SelectedEthnicityList != null && viewModel.SelectedEthnicityList.Count > 0)
            {
                var ethnicityExists = viewModel.SelectedEthnicityList.All(x => string.IsNullOrEmpty(x.EthnicityId));

                if (ethnicityExists)
                {
                    return new ValidationFailure(viewModel.EntityErrorIdentifier, "Ethnicity is a required field.");
                }
            }
            return null;
        }

        private static ValidationFailure ValidateMultipleEthncityInfo(RegisterPatientViewModel viewModel)
        {
            // Same check as ValidateMultipleRaceInfo, against the ethnicity catalogue and the same
            // two codes, so an ethnicity with either code may not be combined with another row.
            if (viewModel.EthnicityList.Join(viewModel.SelectedEthnicityList, ethnicityList => ethnicityList.Id, selected => selected.EthnicityId, (ethnicityList, selected) => ethnicityList).Count(y => (y.Code == "0000-0" || y.Code == "9999-4")) > 0
                && viewModel.SelectedEthnicityList.Count > 1)
            {
                return new ValidationFailure(viewModel.EntityErrorIdentifier, "If ethnicity is unknown or declined to answer, no other ethnicity can be selected.");
            }

            // As with races, any EthnicityId that appears more than once fails, including a
            // repeated blank id.
            var duplicateEthnicity = viewModel.SelectedEthnicityList.GroupBy(x => x.EthnicityId).Select(grp => grp.Skip(1)).SelectMany(x => x);
            if (duplicateEthnicity != null && duplicateEthnicity.Any())
            {
                return new ValidationFailure(viewModel.EntityErrorIdentifier, "You cannot have the same ethnicity listed more than once.");
            }
            return null;
        }

    }
}
