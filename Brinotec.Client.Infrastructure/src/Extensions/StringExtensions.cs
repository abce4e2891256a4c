/*
 * String extensions for display text and name parsing: wrapping at a width, splitting camel case,
 * title-casing words, and splitting a comma-separated name into NameComponents. None of the
 * methods share state.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Brinotec.Common;

namespace Brinotec.Client.Infrastructure.Extensions
{
    public static class StringExtensions
    {
        public static string WrapOn(this string initial, int maxCharacters)
        {
            string result = "";

            if (!string.IsNullOrEmpty(initial))
            {
                // Each match is up to maxCharacters characters followed by a non-word character or
                // a line end, and that character is consumed but not kept. With 10, "hello world
                // again" gives "hello", "world" and "again".
                string wrapRegex = string.Format(@"(?<{0}>.{{1,{1}}})(?:\W|$)", "Line", maxCharacters);
                MatchCollection matches = Regex.Matches(initial, wrapRegex, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
                if (matches.Count > 0)
                {
                    // The lines are joined with carriage returns and the trailing one is trimmed;
                    // null or empty input gives an empty string.
                    result = matches.Cast<Match>().Aggregate(result,
                                                      (current, m) =>
                                                      current + (m.Groups["Line"].Value + "\r"));
                    result = result.TrimEnd('\r');
                }
            }

            return result;
        }
        public static string SplitCamelCase(this string str)
        {
            // The inner pass splits an acronym from a following capitalised word ("myXMLParser" to
            // "myXML Parser"). The outer pass splits a lowercase letter from the next
            // non-lowercase character, giving "my XML Parser".
            return Regex.Replace(
              Regex.Replace(
                  str,
                  @"(\P{Ll})(\P{Ll}\p{Ll})",
                  "$1 $2"
              ),
              @"(\p{Ll})(\P{Ll})",
              "$1 $2"
            );
        }

        public static string ToTitleCase(this string str)
        {
            // Each word-character run gets an upper-case first letter and a lower-case rest, so
            // "hELLO wORLD" becomes "Hello World".
            return Regex.Replace(str, @"\w+", (Match m) =>
            {
                string x = m.Value;
                return char.ToUpper(x[0]) + x.Substring(1, x.Length - 1).ToLower();
            });
        }

        public static NameComponents ToNameComponents(this string instance)
        {
            if (instance == null)
                return null;
            var retValue = new NameComponents();
            var nameParts = Regex.Split(instance, ",");
            // Regex.Split always returns at least one part, so only input with at most one comma
            // is parsed; otherwise the NameComponents comes back empty. "Doe,John A Jr" gives Doe,
            // John, A and Jr.
            if (nameParts.Length > 0 & nameParts.Length < 3)
            {
                retValue.LastName = nameParts[0];
                if (nameParts.Length > 1)
                {
                    var firstNameAndMid = Regex.Split(nameParts[1], " ");
                    if (firstNameAndMid.Length >= 1)
                        retValue.FirstName = firstNameAndMid[0];
                    if (firstNameAndMid.Length >= 2)
                        retValue.MiddleInitial = firstNameAndMid[1];
                    if (firstNameAndMid.Length >= 3)
                        retValue.Suffix = firstNameAndMid[2];
                }
            }
            return retValue;
        }
    }
}
