/*
 * String helpers that convert camel case, cut text into fixed-size pieces, split a "Last,First
 * Middle Suffix" name, and truncate or pad to a width. Each works on its input alone, with no
 * shared state.
 */
using Brinotec.Common;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Brinotec.Infrastructure.Util
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using Brinotec.Common;

	public static class StringExtensions
	{
		public static string CamelToUnderscore(this string instance)
		{
			// Example: the first pass turns "HTMLParser" into "HTML_Parser", the second turns
			// "patientId" into "patient_Id", and the result is then upper-cased, e.g.
			// "PATIENT_ID".
			return Regex.Replace(Regex.Replace(instance, @"([A-Z]+)([A-Z][a-z])", "$1_$2"), @"([a-z\d])([A-Z])", "$1_$2").ToUpper();
		}

		public static string SplitCamelCase(this string str)
		{
			// Inserts spaces and keeps case; digits count as non-lowercase, so "page2" becomes
			// "page 2" and "HTMLParser" becomes "HTML Parser".
			return System.Text.RegularExpressions.Regex.Replace(
				System.Text.RegularExpressions.Regex.Replace(
					str,
					@"(\P{Ll})(\P{Ll}\p{Ll})",
					"$1 $2"
				),
				@"(\p{Ll})(\P{Ll})",
				"$1 $2"
			);
		}

		public static IEnumerable<string> Splice(this string s, int spliceLength)
		{
			// Because this is an iterator, these argument checks run only when enumeration starts,
			// not when Splice is called.
			if (s == null)
				throw new ArgumentNullException("s");
			if (spliceLength < 1)
				throw new ArgumentOutOfRangeException("spliceLength");

			if (s.Length == 0)
				yield break;

			var start = 0;
			var end = spliceLength;

			// Example: "abcdefg" with 3 yields "abc", "def", then the remainder "g"; an exact
			// multiple such as "abcdef" yields "abc" and "def" with no empty piece.
			while (end < s.Length)
			{
				yield return s.Substring(start, spliceLength);

				start = end;
				end = end + spliceLength;
			}

			yield return s.Substring(start);
		}

        public static NameComponents ToNameComponents(this string instance)
        {
            if (instance == null)
            {
                return null;
            }
            var components = new NameComponents();
            var portions = Regex.Split(instance, ",");
            // Only input with at most one comma is parsed; two or more commas return an object
            // with no name parts set. "LAST,FIRST M SFX" gives LastName "LAST", FirstName "FIRST",
            // MiddleInitial "M" and Suffix "SFX"; words past the third are dropped.
            if (portions.Length != 0 && portions.Length < 3)
            {
                components.LastName = portions[0];
                var portion2 = portions.Length > 1 ? Regex.Split(portions[1], @" ") : new string[0];
                if (portion2.Length != 0)
                {
                    components.FirstName = portion2[0];
                }
                if (portion2.Length > 1)
                {
                    components.MiddleInitial = portion2[1];
                }
                if (portion2.Length > 2)
                {
                    components.Suffix = portion2[2];
                }
            }
            return components;
        }

        public static string Left(this string str, int length)
        {
            string leftStr = str;
            if (str != null && str.Length > length)
            {
                leftStr = str.Substring(0, length);
            }
            return leftStr;
        }

        public static string Left(this string str, int length, int minLength)
        {
            string leftStr = str;
            if (str != null && str.Length > length)
            {
                leftStr = str.Substring(0, length);
            }

            // Null input passes the check above and then throws NullReferenceException here; "ab"
            // with length 3 and minLength 5 gives "ab" plus three spaces.
            return leftStr.PadRight(minLength, ' ');
        }
    }
}
