namespace Brinotec.Modules.Scheduling.Reports
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Brinotec.Infrastructure.Core;
    using Brinotec.Infrastructure.Util;
    using Brinotec.Modules.Scheduling.Models;
    using Brinotec.Modules.Scheduling.Reports;
    using Telerik.Reporting;

    /// <summary>
    /// The utility functions.
    /// </summary>
    public static class UtilityFunctions
    {
        /// <summary>
        /// Logged in users name
        /// </summary>
        /// <param name="userId">The field value</param>
        /// <returns>The user name</returns>
        public static string LoggedInUserName(string userId)
        {
            using (var unitOfWork = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                unitOfWork.StartSession();
                // Reads the user name after the session is started; the userId argument is not
                // used.
                return !string.IsNullOrEmpty(unitOfWork.UserName.ToString()) ? unitOfWork.UserName.Value : string.Empty;
            }
        }

        /// <summary>
        /// Get facility name based on the facilityid.
        /// </summary>
        /// <param name="facilityId">The facility Id</param>
        /// <returns>The facility name</returns>
        public static string FacilityName(string facilityId)
        {
            using (var unitOfWork = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                return unitOfWork.LoadFacilityName(facilityId);
            }
        }

        /// <summary>
        /// Convert cache date string to a date time.
        /// </summary>
        /// <param name="cacheDate">The cache date.</param>
        /// <returns>The converted date.</returns>
        public static DateTime ConvertToDate(string cacheDate)
        {
            return cacheDate.FromInternal();
        }

        /// <summary>
        /// Get status of the patient.
        /// </summary>
        /// <param name="status">The status</param>
        /// <param name="currentStatus">The current status</param>
        /// <returns>The status</returns>
        public static string GetStatus(string status, string currentStatus)
        {
            if (!string.IsNullOrEmpty(status))
            {
                // Visit codes take precedence over the current status text; the "A" forms map to
                // the same labels.
                if (status == "N" || status == "NA")
                {
                    // The enum name is split at capitals and upper-cased, so a label reads "NO
                    // VISIT".
                    return BrinotecStatus.NoVisit.ToString().SplitCamelCase().ToUpper();
                }

                if (status == "PC" || status == "PCA")
                {
                    return BrinotecStatus.PartialCompleteVisit.ToString().SplitCamelCase().ToUpper();
                }

                if (status == "C" || status == "CA")
                {
                    return BrinotecStatus.CompleteVisit.ToString().SplitCamelCase().ToUpper();
                }
            }
            else
            {
                // Reached only when the visit code is empty; a null current status throws here.
                if (currentStatus.Contains("CHECKED IN"))
                {
                    return BrinotecStatus.CheckedIn.ToString().SplitCamelCase().ToUpper();
                }

                if (currentStatus.Contains("CHECKED OUT"))
                {
                    return BrinotecStatus.CheckedOut.ToString().SplitCamelCase().ToUpper();
                }
            }

            // Unknown visit codes also fall through to this label.
            return BrinotecStatus.NotYetArrived.ToString().SplitCamelCase().ToUpper();
        }

        /// <summary>
        /// Get patient age based on the date of birth.
        /// </summary>
        /// <param name="dob">The date of birth.</param>
        /// <returns>The patient age.</returns>
        public static string GetAge(DateTime dob)
        {
            var age = DateTime.Today.Year - dob.Date.Year;
            // Subtracts one year when this year's birthday has not come yet. Example: born
            // 2010-06-15, today 2024-03-01 gives 14, then 13.
            if (dob.Date > DateTime.Today.AddYears(-age))
            {
                age--;
            }
            
            return string.Format("({0})y", age);
        }

        /// <summary>
        /// Get past date based on the provided date
        /// </summary>
        /// <param name="date">The date</param>
        /// <returns>The past date</returns>
        public static DateTime GetPastDate(DateTime date)
        {
            // Exactly one calendar year earlier; 29 February moves to 28 February.
            return date.AddYears(-1);
        }

        /// <summary>
        /// Convert unused letterId
        /// </summary>
        /// <param name="letter">The comma seperated string</param>
        /// <returns>The concatenated string</returns>
        public static string ConvertLetter(string letter)
        {
            if (string.IsNullOrEmpty(letter))
            {
                return string.Empty;
            }
            
            // Ampersands are escaped before splitting so the "<BR>" markup added below is the only
            // raw markup in the result.
            letter = letter.Replace("&", "&amp;");
            var letters = letter.Split(',');
            var innerLetter = new StringBuilder();
            for (int i = 0; i < letters.Length; i++)
            {
                // Items are split on every comma, so a quoted item such as "x,y" arrives in
                // pieces; unquoted pieces each end with a line break.
                if (!letters[i].StartsWith("\""))
                {
                    innerLetter.Append(letters[i] + "<BR>");
                }
                else
                {
                    // Rejoins the pieces of one quoted item with commas until a piece ending in a
                    // quote is found, then moves the outer index past them. Example: "\"x,y\""
                    // becomes x,y<BR>.
                    for (int j = i; j < letters.Length; j++)
                    {
                        var letter1 = string.Empty;
                        bool isEndingQuoteFounded = false;

                        // A piece that is just a quote opens the item but also ends with a quote,
                        // so it is handled as the closing piece below.
                        if (letters[j].StartsWith("\"") && !letters[j].Equals("\""))
                        {
                            if (letters[j].EndsWith("\""))
                            {
                                letter1 = letters[j].TrimStart('"').TrimEnd('"') + "<BR>";
                                isEndingQuoteFounded = true;
                            }
                            else
                            {
                                letter1 = letters[j].TrimStart('"') + ",";
                            }
                        }
                        else if (letters[j].EndsWith("\""))
                        {
                            letter1 = letters[j].TrimEnd('"') + "<BR>";
                            isEndingQuoteFounded = true;
                        }
                        else
                        {
                            letter1 = letters[j] + ",";
                        }

                        innerLetter.Append(letter1);
                        if (isEndingQuoteFounded)
                        {
                            i = j;
                            break;
                        }
                    }
                }
            }

            var appendedLetter = innerLetter.ToString();
            // Every path through the loop appends "<BR>" or ","; this cuts at the last "<BR>", so
            // a trailing "," from an unclosed quoted item is also removed. Example: "a,b" builds
            // "a<BR>b<BR>" and returns "a<BR>b".
            return appendedLetter.Remove(appendedLetter.LastIndexOf("<BR>"));
        }

        /// <summary>
        /// Get greetings dear patient Name or dear Parent of the patient named X
        /// </summary>
        /// <param name="greetings">The greetings</param>
        /// <param name="patientName">The patient name</param>
        /// <returns>Greeting with the patient name</returns>
        public static string GetGreetings(string greetings, string patientName)
        {
            var patientNameArray = patientName.Split(',');
            // Expects "Last,First Middle" and keeps only the first word after the comma. A name
            // with no comma is used as it is, and a space right after the comma leaves the first name empty.
            var patientNameInFormat = patientNameArray.Length > 1
                ? patientNameArray[1].Split(' ')[0] + " " + patientNameArray[0]
                : patientName;

            TextInfo textInfo = Thread.CurrentThread.CurrentCulture.TextInfo;
            // The name is lowered first so that all-caps input is also title-cased.
            patientName = textInfo.ToTitleCase(textInfo.ToLower(patientNameInFormat));
            // Any greeting value other than empty or "0" selects the parents' form.
            if (!string.IsNullOrEmpty(greetings)
                && !greetings.Equals("0", StringComparison.InvariantCulture))
            {
                return string.Format("Dear parents of {0}", patientName);
            }

            return string.Format("Dear {0}", patientName);
        }

        /// <summary>
        /// Replace newline for the text area report.
        /// </summary>
        /// <param name="text">The text string</param>
        /// <returns>The text string with newline</returns>
        public static string ReplaceNewline(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            // The empty-tag forms must be replaced before the bare "<TAG>" and "</TAG>" removals,
            // or they would never match. An empty tag pair marks a blank line; adjacent tags mark
            // a single line break.
            text = text.Replace("<TAG> </TAG>", "\n\n");
            text = text.Replace("<TAG></TAG>", "\n\n");
            text = text.Replace("</TAG><TAG>", "\n");
            text = text.Replace("</TAG> <TAG>", "\n");
            text = text.Replace("<TAG>", string.Empty);         
            text = text.Replace("</TAG>", " ");

            text = text.Replace("&apos;", "'");
            // "&amp;" is decoded after "&apos;" so that a text holding "&amp;apos;" yields
            // "&apos;" rather than a quote.
            text = text.Replace("&amp;", "&");
            text = text.Replace("&quot;", "\"");
            text = text.Replace("&gt;", ">");
            text = text.Replace("&lt;", "<");

            return text;
        }

        /// <summary>
        /// Breaks the rest of the text
        /// </summary>
        /// <param name="returnNumber">The returm number</param>
        /// <param name="text">The text</param>
        /// <returns>The broken text</returns>
        public static string BreakTextOnLineReturn(int returnNumber, string text)
        {
            string[] textArray = text.Split('\n');
            if (textArray.Length > returnNumber && textArray[returnNumber] != null)
            {
                // Index 15 returns that line and every later line, each ending in "\n"; any other
                // index returns only its own line. Returns null when the text has no line at that
                // index.
                if (returnNumber == 15)
                {             
                    string remainingText = string.Empty;
                    for (int i = 15; i < textArray.Length; i++)
                    {
                        remainingText = remainingText + textArray[i] + "\n";
                    }

                    return remainingText;
                }
                
                return textArray[returnNumber] + "\n";
            }

            return null;
        }

        /// <summary>
        /// Convert the patient name from last name, first name
        /// to first name last name
        /// </summary>
        /// <param name="name">The patient name</param>
        /// <returns>Patient name in first name last name format</returns>
        public static string ConvertPatientName(string name)
        {
            if (string.IsNullOrEmpty(name) || !name.Contains(","))
            {
                return name;
            }

            string[] names = name.Split(',');
            // Only the first two comma parts are swapped; any further parts are dropped, and the
            // spacing after the comma is kept.
            if (names.Length > 1)
            {
                return names[1] + " " + names[0];
            }

            return name;
        }
    }
}
