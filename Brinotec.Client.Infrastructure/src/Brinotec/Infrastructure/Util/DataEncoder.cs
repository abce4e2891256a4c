using System;
using System.Text.RegularExpressions;

namespace Brinotec.Infrastructure.Util
{
    /// <summary>
    /// Escapes the five characters the navigation parser reacts to as backtick-tilde tokens, and
    /// doubles single quotes in SQL search text.
    /// </summary>
    public class DataEncoder
    {
        /// <summary>
        /// The period is escaped because a bare '.' in a regex matches any character and would
        /// replace every character.
        /// </summary>
        private const string EncodePattern = @"/|:|&|\.|\?";
        /// <summary>
        /// Must list the same tokens as the constants below; a token missing here is left
        /// undecoded.
        /// </summary>
        private const string DecodePattern = @"`~2F|`~3F|`~4F|`~5F|`~6F";
		
		/// <summary>
		/// Each token starts with `~ so it is matched as one unit. For example, "a/b.c" encodes to
		/// "a`~2Fb`~5Fc" and decodes back.
		/// </summary>
		private const string Slash = "`~2F";
		private const string Colon = "`~3F";
		private const string Ampersand = "`~4F";
		private const string Period = "`~5F";
		private const string Question = "`~6F";

        /// <summary>
        /// Used to encode slashes found in a parameter string without throwing off the navigation framework
        /// </summary>
        /// <param name="input">String that contains slashes to be encoded</param>
        /// <returns>"Encoded" string that is free of slashes, colons and anything else that can cause a parser error.</returns>
        public static string EncodeParameter(string input)
        {
            // Regex.Replace throws ArgumentNullException on null input, so callers must pass a
            // string; empty input returns empty.
            return Regex.Replace(input, EncodePattern, x =>
                                                           {
                                                               switch (x.Value)
                                                               {
                                                                   case "/":
                                                                       return Slash;

                                                                   case ":":
                                                                       return Colon;

                                                                   case "&":
                                                                       return Ampersand;

                                                                   case ".":
                                                                       return Period;

                                                                   case "?":
                                                                       return Question;

                                                                   default:
                                                                       return String.Empty;
                                                               }
                                                           });
        }

        /// <summary>
        /// Used to decode slashes encoded previously using the EncodeParameter() method
        /// </summary>
        /// <param name="input">String that was "Encoded"</param>
        /// <returns>Original decoded string as passed in</returns>
        public static string DecodeParameter(string input)
        {
            // Only exact four-character tokens are replaced; a lone backtick, or `~ followed by
            // other text, stays as it is.
            return Regex.Replace(input, DecodePattern, x =>
                                                           {
                                                               switch (x.Value)
                                                               {
                                                                   case Slash:
                                                                       return "/";

                                                                   case Colon:
                                                                       return ":";

                                                                   case Ampersand:
                                                                       return "&";

                                                                   case Period:
                                                                       return ".";

                                                                   case Question:
                                                                       return "?";

                                                                   default:
                                                                       return String.Empty;
                                                               }
                                                           });
        }

        /// <summary>
        /// Used to encode single quotes found in a search text entered by the user that will be passed to a database function as a parameter
        /// </summary>
        /// <param name="input">String that needs to be sent to the database that contain single quotes</param>
        /// <returns>A string with the single quotes encoded by doubling them up for passing to SQL.</returns>
        public static string DatebaseEncodeSearch(string input)
        {
            // Example: O'Brien becomes O''Brien; text without quotes comes back unchanged.
            return Regex.Replace(input, "'", x => 
            {
                string val = x.Value;
                if (val == "'")
                {
                    return "''";
                }
                return "";
            });
        }
    }
}
