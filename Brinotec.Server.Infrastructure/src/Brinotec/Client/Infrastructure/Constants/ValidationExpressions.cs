/*
 * Holds regular-expression pattern strings for validating text fields, each anchored with ^ and $
 * so the whole input must match.
 */
namespace Brinotec.Client.Infrastructure.Constants
{
    public class ValidationExpressions
    {
        public const string MemberExpression = @"^[a-zA-Z''-'\s]{1,20}$";
        public const string NameExpression = @"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$";
        public const string BloodQuantumExpression = @"^{1}[1-9]{1}[0-9]*/{1}[1-9]{1}[0-9]*$|^FULL$|^F$|^NONE$|^N$|^UNKNOWN$|^UNK$|^UNSPECIFIED$|^UNS$";
        public const string LastNameExpression = @"^[a-zA-Z '-]{1,28}$";
        public const string FirstNameExpression = @"^[a-zA-Z'-]{1,28}$";
        public const string MiddleNameExpression = @"^[a-zA-Z'-]{0,27}$";
        public const string PrefixExpression = @"^[a-zA-Z'-]{0,10}$";
        public const string SuffixExpression = @"^[a-zA-Z'-]{0,10}$";
        /// <summary>
        /// Three forms pass: nine digits not starting with 9 or 666, with optional space or hyphen
        /// separators, e.g. 123-45-6789; any nine digits, separators allowed, followed by P; or a
        /// lone P.
        /// </summary>
        public const string SsnExpression = @"^(?!666)([0-8]\d{2})([ -]?)\d\d([ -]?)\d{4}$|^([0-9]\d{2})([ -]?)\d\d([ -]?)\d{4}P$|^P$";
        public const string MathematicalValueExpression = @"^\d+\/?\d*$|^\d*\.\d*$";
        public const string PseudoSsnExpression = @"^(?:[0-9]{9}|\d{8}P)$";
        public const string HrnExpression = @"^(T\d{5}|\d{1,6})$";
        public const string AddressExpression = @"^[0-9a-zA-Z-,';:?_&$@.* ]+$";
        public const string EmailExpression = @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])$";
        /// <summary>
        /// Accepts 5 or 9 digits with no hyphen, so 123456789 matches but 12345-6789 does not.
        /// </summary>
        public const string ZipCodeExpression = @"^[0-9]{5}(?:[0-9]{4})?$";
    }
}
