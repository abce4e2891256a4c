/*
 * Swaps each of / : & . ? for a four-character backtick-tilde token and reverses the swap; a
 * separate method doubles single quotes. Encoding then decoding restores the input unless it
 * already contained one of the token strings, which decoding turns into its character. Null input
 * makes Regex.Replace throw ArgumentNullException.
 */
using System;
using System.Text.RegularExpressions;

namespace Brinotec.Infrastructure.Util
{
    public class DataEncoder
    {
        private const string EncodePattern = @"/|:|&|\.|\?";
        private const string DecodePattern = @"`~2F|`~3F|`~4F|`~5F|`~6F";
        private const string Slash = "`~2F";
        private const string Colon = "`~3F";
        private const string Ampersand = "`~4F";
        private const string Period = "`~5F";
        private const string Question = "`~6F";
        /// <summary>
        /// Example: "a/b.c" becomes "a`~2Fb`~5Fc"; each encoded character adds three characters to
        /// the length.
        /// </summary>
        public static string EncodeParameter(string input)
        {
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
                            return "";
                    }
                });
        }

        public static string DecodeParameter(string input)
        {
            // Decoding works on the raw string, so "x`~3Fy" from any source becomes "x:y".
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
                        return "";
                }
            });
        }

        /// <summary>
        /// Example: "it's" becomes "it''s", the doubled-quote form SQL string literals use for a
        /// quote inside them; no other character changes.
        /// </summary>
        public static string DatebaseEncodeSearch(string input)
        {
            return Regex.Replace(input, "'", x =>
            {
                switch (x.Value)
                {
                    case "'":
                        return "''";
                    default:
                        return "";
                }
            });
        }
    }
}
