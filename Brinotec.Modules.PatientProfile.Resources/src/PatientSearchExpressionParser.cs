/*
 * Turns free search text into the positional parameters of a patient search query. Search slots 0
 * to 6 all start null, and slots 7 to 10 take the facility, page size, offset and in-patient
 * filter. Each space-separated token is then classified in a fixed order (SSN, plain number, HRN
 * pattern, date, B-prefixed date, phone, sex word, single letter, name) and written to one slot. A
 * later token of the same kind overwrites an earlier one. The static extension class lets callers
 * chain the parse onto a named query.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NHibernate;
using Brinotec.Infrastructure.Util;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class PatientSearchExpressionParser : IPatientSearchExpressionParser
    {
        private const string SsnPattern = @"^(?!666)([0-8]\d{2})([ -]?)\d\d([ -]?)\d{4}$|^\d{9}P$";
        private const string HrnPattern = @"^[T|\d]\d{5}?$";
        private const string DatePattern = @"^[0-1]?\d[\./-][0-3]?\d[\./-](1[\d]|2[\d])?\d\d$|^[0-1]?\d[\./-][0-3]?\d[\./-](1[\d]|2[\d])?\d\d\s[0-1][0-2]:[0-5]\d:[0-5]\d(AM|PM)$";
        public const string NameExpression = @"^[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}$|^[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}$|^[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}$";
        public const string PhoneNumberPattern = @"^(?!000)((\d{3})-(\d{3})(-(\d?\d?\d?\d?))?)$";

        public IQuery Parse(IQuery query, string searchText, int inPatientFilter, long skip, long take, string facility, bool restrictToFacility)
        {
            // Resetting slots 0 to 6 to null means that any kind of token missing from the text is
            // sent as null rather than left unset.
            query = query.SetParameter(0, (string)null)
                            .SetParameter(1, (string)null)
                            .SetParameter(2, (string)null)
                            .SetParameter(3, (string)null)
                            .SetParameter(4, (string)null)
                            .SetParameter(5, (string)null)
                            .SetParameter(6, (string)null);

            // int.Parse throws FormatException when the facility string is not numeric.
            query.SetParameter(7, int.Parse(facility));
            query.SetParameter(8, take);
            query.SetParameter(9, skip);
            query.SetParameter(10, inPatientFilter);

            // Empty or all-space text yields no tokens, so only slots 7 to 10 carry values.
            var items = searchText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            var culture = new CultureInfo("en-US");

            for (var i = 0; i < items.Length; i++)
            {
                long res = 0;
                var item = items[i];
                long bidNumber = 0;

                // An SSN match with nine digits once separators are removed is a plain SSN, searched
                // by its digits; the next branch takes the pseudo form ending in P.
                if (Regex.IsMatch(item, SsnPattern) && item.Replace("-", "").Replace(" ", "").Length == 9)
                {
                    query = query.SetParameter(1, item.Replace("-", "").Replace(" ", ""));
                }
                else if (Regex.IsMatch(item, SsnPattern) && item.ToUpper().EndsWith("P"))
                {
                    query = query.SetParameter(1, item);
                }
                else if (long.TryParse(item, out res))
                {
                    // Any token that parses as a long and isn't a nine-digit SSN, e.g. "12345",
                    // goes to slot 5.
                    query = query.SetParameter(5, item);
                }
                else if (Regex.IsMatch(item, HrnPattern))
                {
                    // All-digit tokens were already taken above, so tokens such as "T12345" are
                    // the ones that reach here, and they go to slot 5.
                    if (item.Length == 5 || item.Length == 6)
                    {
                        query = query.SetParameter(5, item);
                        continue;
                    }
                }
                else if (Regex.IsMatch(item, DatePattern))
                {
                    var date = DateTime.MinValue;

                    var tempField = item;
                    // Dots or dashes become slashes before parsing, e.g. "01.02.1990" becomes
                    // "01/02/1990".
                    if (item.Contains('.'))
                    {
                        tempField = item.Replace('.', '/');
                    }
                    if (item.Contains('-'))
                    {
                        tempField = item.Replace('-', '/');
                    }
                    // A date that fails to parse, or whose year is 1870 or earlier, is dropped. A
                    // valid date is sent to slot 2 as yyyy-MM-dd.
                    if (DateTime.TryParse(tempField, out date) && date.Year > 1870)
                    {
                        query = query.SetParameter(2, date.ToString("yyyy-MM-dd"));
                    }
                }
                else
                {
                    if (item.ToUpper().StartsWith("B"))
                    {
                        // A B followed by six or eight digits is read as a date: "B010290" becomes
                        // "01/02/90" and "B01021990" becomes "01/02/1990" before parsing.
                        if (item.Length == 7 || item.Length == 9)
                        {
                            if (long.TryParse(item.Substring(1), out bidNumber))
                            {
                                var d = item.Substring(1, 2) + "/" + item.Substring(3, 2) + "/" + item.Substring(5);

                                var date = DateTime.MinValue;

                                if (item.Contains('.'))
                                {
                                    d = item.Replace('.', '/');
                                }
                                if (item.Contains('-'))
                                {
                                    d = item.Replace('-', '/');
                                }

                                if (DateTime.TryParse(d, out date) && date.Year > 1870)
                                {
                                    query = query.SetParameter(2, date.ToString("yyyy-MM-dd"));
                                }
                                // The token is consumed even when the date doesn't parse, so it
                                // never falls through to the phone or name checks.
                                continue;
                            }
                        }

                    }

                    // Matches forms such as "555-123-4567" or "555-123"; a leading 000 is
                    // rejected.
                    if (Regex.IsMatch(item, PhoneNumberPattern))
                    {
                        query = query.SetParameter(6, item);
                    }
                    else if (item == "MALE" || item == "FEMALE")
                    {
                        // Only the exact upper-case words match, and slot 3 receives "M" or "F".
                        query = query.SetParameter(3, item.Substring(0, 1));
                    }
                    else if (item == "I" || item == "D" || item == "C" || item == "P")
                    {
                        query = query.SetParameter(4, item);
                    }
                    else
                    {
                        // A surname ending in a comma is joined to the next token without a space
                        // when the joined text matches NameExpression, e.g. "SMITH," and "JOHN"
                        // become "SMITH,JOHN".
                        if (items[i].EndsWith(","))
                        {
                            if (items.Length > i + 1) //can we look ahead?
                            {
                                if (Regex.IsMatch(item + items[i + 1], NameExpression))
                                {
                                    //only allow name fields to pass this check
                                    if (items[i + 1] != "MALE" && items[i + 1] != "FEMALE")
                                    {
                                        item = item + items[i + 1];
                                        i++;
                                    }
                                }
                            }
                        }

                        // A second look-ahead joins one more token with a space, e.g. "SMITH,JOHN"
                        // and "A" become "SMITH,JOHN A". Each join advances i so that the merged
                        // token isn't read again.
                        if (items.Length > i + 1) //can we look ahead?
                        {
                            if (Regex.IsMatch(item + " " + items[i + 1], NameExpression))
                            {
                                //only allow name fields to pass this check
                                if (items[i + 1] != "MALE" && items[i + 1] != "FEMALE")
                                {
                                    item = item + " " + items[i + 1];
                                    i++;
                                }
                            }
                        }

                        // Whatever reaches this point, merged or not, is upper-cased with en-US
                        // rules and becomes the name slot, e.g. "smith,john" becomes "SMITH,JOHN".
                        query = query.SetParameter(0, item.ToUpper(culture));
                    }
                }
            }
            return query;
        }
    }

    public static class PatientSearchFilter
    {
        /// <summary>
        /// Extension that creates a new parser on each call; restrictToFacility defaults to false.
        /// </summary>
        public static IQuery BySearchText(this IQuery query, string searchText, int inPatientFilter, long skip, long take, string facility, bool restrictToFacility = false)
        {
            return new PatientSearchExpressionParser().Parse(query, searchText, inPatientFilter, skip, take, facility, restrictToFacility);
        }
    }
}
