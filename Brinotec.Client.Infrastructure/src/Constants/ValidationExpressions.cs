/*
 * Holds .NET regular expression patterns for input fields, each anchored with ^ and $ so the whole
 * value must match.
 */
namespace Brinotec.Client.Infrastructure.Constants
{
    public class ValidationExpressions
    {
        public const string MemberExpression = @"^[a-zA-Z''-'\s]{1,20}$";
        /// <summary>
        /// Requires LAST,FIRST with no space after the comma, optionally followed by one or two
        /// space-separated words; SMITH,JOHN A matches, SMITH, JOHN fails.
        /// </summary>
        public const string NameExpression = @"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$";
        public const string BloodQuantumExpression = @"^{1}[1-9]{1}[0-9]*/{1}[1-9]{1}[0-9]*$|^FULL$|^F$|^NONE$|^N$|^UNKNOWN$|^UNK$|^UNSPECIFIED$|^UNS$";
        public const string LastNameExpression = @"^[a-zA-Z '-]{1,28}$";
        public const string FirstNameExpression = @"^[a-zA-Z'-]{1,28}$";
        public const string MiddleNameExpression = @"^[a-zA-Z'-]{0,27}$";
        public const string PrefixExpression = @"^[a-zA-Z'-]{0,10}$";
        public const string SuffixExpression = @"^[a-zA-Z'-]{0,10}$";
        /// <summary>
        /// Three alternatives: nine digits with optional space or hyphen separators and not
        /// starting with 666, the same shape ending in P, or P alone.
        /// </summary>
        public const string SsnExpression = @"^(?!666)([0-8]\d{2})([ -]?)\d\d([ -]?)\d{4}$|^([0-9]\d{2})([ -]?)\d\d([ -]?)\d{4}P$|^P$";
        public const string MathematicalValueExpression = @"^\d+\/?\d*$|^\d*\.\d*$";
        public const string PseudoSsnExpression = @"^(?:[0-9]{9}|\d{8}P)$";
        public const string HrnExpression = @"^(T\d{5}|\d{1,6})$";
        public const string AddressExpression = @"^[0-9a-zA-Z-,';:?_&$@.* ]+$";
        public const string EmailExpression = @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])$";
        /// <summary>
        /// Five digits, or nine digits with no hyphen; 12345-6789 fails.
        /// </summary>
        public const string ZipCodeExpression = @"^[0-9]{5}(?:[0-9]{4})?$";
    }
}
