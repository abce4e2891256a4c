using System;
using System.Globalization;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

/// <summary>
/// Custom parsing of user input for RadDateTimePicker
/// 
/// 
/// Parses the following formats:
/// N  = Now (today when only the date is shown)
/// MID ... MIDNIGHT = today at midnight
/// NOON = today at noon
/// MMddyyyy, e.g. 11112010
/// '.' and '-' are read as '/' separators
///  
///  All other values are passed to the default parser.
/// </summary>
namespace Brinotec.Client.Infrastructure.Behaviors
{
    public class RadTimePickerTextInputBehavior : Behavior<RadDateTimePicker>
    {
        /// <summary>
        /// attach the event to override the default parsing
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                AssociatedObject.ParseDateTimeValue += DtpParseDateTimeValue;
            }
        }

        /// <summary>
        /// Attempt to parse the input into a date or date and time.
        /// Check to make sure that the value falls withing the provided valid range.
        /// If it does not, parsing fails.
        /// In all other cases, parsing is false.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void DtpParseDateTimeValue(object sender, ParseDateTimeEventArgs args)
        {
            //try and parse the input
            DateTime date = DateTime.MinValue;
            // DateTime.MinValue is used as the failure marker, so a real MinValue input is also
            // rejected.
            var isParsingSuccessful = this.ParseDateFromInput(args.TextToParse, out date);

            if (isParsingSuccessful &&
                date != DateTime.MinValue)
            {
                // The range is checked only when both ends are set; with one end missing, any
                // parsed date is accepted.
                if (AssociatedObject.DisplayDateEnd != null &&
                    AssociatedObject.DisplayDateStart != null)
                {
                    if (AssociatedObject.DisplayDateEnd >= date &&
                        AssociatedObject.DisplayDateStart <= date)
                    {
                        args.IsParsingSuccessful = true;
                        args.Result = date;
                    }
                    else
                    {
                        args.IsParsingSuccessful = false;
                    }
                }
                else
                {
                    args.IsParsingSuccessful = true;
                    args.Result = date;
                }
            }
            else
            {
                args.IsParsingSuccessful = false;
            }
        }

        /// <summary>
        /// Process the user input string and attempt to determine the intended date.
        /// This method handles all date and time and passes anything else to the default parser.
        /// </summary>
        /// <param name="input">string date value, abvbreviation, or numeric value</param>
        /// <param name="newDate">resulting date</param>
        /// <returns>whether or not parsing was successful</returns>
        private bool ParseDateFromInput(string input, out DateTime newDate)
        {
           
            newDate = DateTime.MinValue;

            // Upper-casing makes the keywords case-insensitive. A null TextToParse would throw
            // here, before the empty check.
            input = input.Trim().ToUpper();

            var cMidnight = "MIDNIGHT";
            //empty input
            if (String.IsNullOrEmpty(input)) return false;


            // In DatePicker mode the keywords resolve to today's date without a time part.
            var hasTime = this.AssociatedObject.InputMode != InputMode.DatePicker;

            if (input.Equals("N"))//current date
            {
                if (hasTime)
                {
                    newDate = DateTime.Now;
                }
                else
                {
                    newDate = DateTime.Today;
                }
                
            }
            else if (cMidnight.StartsWith(input) && input.Length >= 3)//midnight today
            {
                // Built as "yyyy/M/d 12:00:00 AM" and read with the current culture; this relies
                // on that culture reading the pattern and the AM/PM marker.
                var today = DateTime.Today.Year.ToString() + "/" + (DateTime.Today.Month).ToString() + "/" + DateTime.Today.Day.ToString() + " 12:00:00 AM";
                if (hasTime)
                {
                    newDate = Convert.ToDateTime(today);
                }
                else
                {
                    newDate = DateTime.Today;
                }
                
            }
            else if (input.Equals("NOON"))
            {
                var today = DateTime.Today.Year.ToString() + "/" + (DateTime.Today.Month).ToString() + "/" + DateTime.Today.Day.ToString() + " 12:00:00 PM";
                if (hasTime)
                {
                    newDate = Convert.ToDateTime(today);
                }
                else
                {
                    newDate = DateTime.Today;
                }
            }
            else
            {
                if (input.Contains("."))
                {
                    // "11.11.2010" and "11-11-2010" both become "11/11/2010" before parsing.
                    input = input.Replace('.', '/');
                }
                
                
                if (input.Contains("-"))
                {
                    input = input.Replace('-', '/');
                }

                // Eight digits with no separator are read as month, day, year: "11112010" becomes
                // 11 November 2010.
                if (input.Length == 8 && !input.Contains("/"))
                {
                    //11112010
                    if (!DateTime.TryParseExact(input, "MMddyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out newDate))
                    {
                        newDate = DateTime.MinValue;
                    }
                }
                else
                {
                    // Every other input goes to the current-culture parser, so the day and month
                    // order follows the user's locale.
                    if (!DateTime.TryParse(input, out newDate))
                    {
                        newDate = DateTime.MinValue;
                    }
                }
            }
            

            return (newDate != DateTime.MinValue);
        }

        /// <summary>
        /// Process the date+/- X string value and return the resulting date
        /// </summary>
        /// <param name="input">date string</param>
        /// <returns>resulting date</returns>
        private DateTime GetDateNoTime(string input)
        {
            if (String.IsNullOrEmpty(input)) throw new ArgumentNullException();

            // Expects the form "N+5" or "N-3": the character at index 1 is the sign, and the
            // digits follow it.
            string num = input.Substring(2); //everything after n+/- = number of days increase or decrease

            int result = 0;
            if (int.TryParse(num, out result))
            {
                // The cap keeps AddDays within range; "N+20000" gives today plus 9999 days.
                if (result > 9999) result = 9999;//cap at 9999

                switch (input[1])
                {
                    case '+': 
                        return DateTime.Today.AddDays(result);
                    case '-': 
                        return DateTime.Today.AddDays(-1 * result);
                }
            }
            return DateTime.MinValue;
            
        }

        /// <summary>
        /// Attempt to convert the input to a date and time with the existing seed date
        /// </summary>
        /// <param name="input">time input</param>
        /// <param name="date">date to use</param>
        /// <returns>date and time result</returns>
        private DateTime GetTime(string input, DateTime date)
        {
            // Requires a real seed date, because only its year, month and day are kept.
            if (date == DateTime.MinValue) throw new ArgumentException();

            if (input.Contains(":")) input = input.Replace(":", "");
            if (input.Contains(".")) input = input.Replace(".", "");

            int hour = 0;
            if (int.TryParse(input, out hour))
            {
                // A value under 24 is an hour: "9" gives 09:00. Larger values are read as hour and
                // minutes: "930" gives 09:30, "1415" gives 14:15.
                if (hour < 24)
                {
                    //standard time format
                    date = new DateTime(date.Year, date.Month, date.Day).AddHours(hour);
                }
                else
                {
                    string strhr = "0";
                    string strmin = "0";
                    if (input.Length == 3)
                    {
                        strhr = input[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
                        strmin = input.Substring(1);
                    }
                    else if (input.Length == 4)
                    {
                        strhr = input.Substring(0, 2);
                        strmin = input.Substring(2);
                    }
                    else
                    {
                        //bad format
                        date = DateTime.MinValue;
                    }
                    int hr = 0;
                    int min = 0;
                    if (int.TryParse(strhr, out hr) && int.TryParse(strmin, out min))
                    {
                        date = new DateTime(date.Year, date.Month, date.Day).AddHours(hr).AddMinutes(min);

                    }

                }

            }

            return date;

        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.ParseDateTimeValue -= DtpParseDateTimeValue;
            }
            base.OnDetaching();
        }
    }
}
