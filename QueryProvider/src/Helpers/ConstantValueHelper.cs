/*
 * Turns a constant from a query expression into its literal text for the URL query string: null,
 * booleans, dates and quoted strings get fixed forms, and other primitives use invariant-culture
 * text.
 */
using System;
using System.Globalization;

namespace QueryProvider.Helpers {
    public static class ConstantValueHelper {

        /// <summary>
        /// Values the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string Value(object value) {
            if (value == null) {
                return "null";
            }

            var type = Type.GetTypeCode(value.GetType());

            switch (type) {
                case TypeCode.Object:
                    // Non-primitive values have no literal form, so the whole query is rejected.
                    throw new InvalidQueryException(string.Format(Strings.ConstantNotSupported, value));
                case TypeCode.Boolean:
                    return (bool)value ? "true" : "false";
                case TypeCode.DateTime:
                    var dateTime = (DateTime)value;
                    // The escaped colons keep a literal ':' whatever the current culture's time
                    // separator is.
                    return "datetime'" + dateTime.ToString(@"yyyy-MM-ddTHH\:mm\:ss") + "'";
                case TypeCode.String:
                    // Inner quotes are doubled, so it's becomes 'it''s'.
                    return "'" + value.ToString().Replace("'", "''") + "'";
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
