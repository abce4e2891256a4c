/*
 * Replaces RadDateTimePicker text parsing with a shorthand. "T" is today, "N" is now (today in
 * DatePicker mode), "T+n" and "T-n" shift today by n days, "@time" is today at that time, and
 * "T±n@time" combines the two. Any other text has '.' and '-' turned into '/' before ordinary
 * parsing, and eight bare digits are read as MMddyyyy. DateTime.MinValue marks failure throughout
 * the helpers, so a result is accepted only when it differs from MinValue and, when both display
 * bounds are set, falls inside them.
 */
using System;
using System.Globalization;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    public class RadDateTimePickerTextInputBehavior : Behavior<RadDateTimePicker>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                AssociatedObject.ParseDateTimeValue += DtpParseDateTimeValue;
            }
        }

        /// <summary>
        /// The range check applies only when DisplayDateStart and DisplayDateEnd are both set; if
        /// either is null, any parsed date is accepted.
        /// </summary>
        protected void DtpParseDateTimeValue(object sender, ParseDateTimeEventArgs args)
        {
            DateTime dateTime;

            if (ParseDateFromInput(args.TextToParse, out dateTime)
                && dateTime != DateTime.MinValue)
            {
                if (AssociatedObject.DisplayDateEnd != null && AssociatedObject.DisplayDateStart != null)
                {
                    if (AssociatedObject.DisplayDateEnd >= dateTime && AssociatedObject.DisplayDateStart <= dateTime)
                    {
                        args.IsParsingSuccessful = true;
                        args.Result = dateTime;
                    }
                    else
                    {
                        args.IsParsingSuccessful = false;
                    }
                }
                else
                {
                    args.IsParsingSuccessful = true;
                    args.Result = dateTime;
                }
            }
            else
            {
                args.IsParsingSuccessful = false;
            }
        }

        /// <summary>
        /// Upper-casing lets "t", "n" and lower-case input match the same branches as their
        /// capitals.
        /// </summary>
        private bool ParseDateFromInput(string input, out DateTime newDate)
        {
            newDate = DateTime.MinValue;

            input = input
                .Trim()
                .ToUpper();

            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            // Any mode other than DatePicker allows a time part; in DatePicker mode a time after
            // '@' is dropped and input that starts with '@' fails.
            var isDateTimeMask = AssociatedObject.InputMode != InputMode.DatePicker;

            if (input.Equals("T"))
            {
                newDate = DateTime.Today;
            }
            else if (input.Equals("N"))
            {
                if (isDateTimeMask)
                {
                    newDate = DateTime.Now;
                }
                else
                {
                    newDate = DateTime.Today;
                }
            }
            else if (input.StartsWith("T"))
            {
                if (!input.Contains("@"))
                {
                    newDate = GetDateNoTime(input);
                }
                else
                {
                    // For example, "T+1@930" splits into "T+1" and "930"; more than one '@' gives
                    // more than two parts, so newDate stays MinValue and parsing fails.
                    var parts = input.Split('@');

                    if (parts == null || parts.Length == 0)
                    {
                        return false;
                    }

                    if (parts.Length == 2)
                    {
                        newDate = GetDateNoTime(parts[0]);

                        // The time is applied only when the date part succeeded, so GetTime never
                        // sees MinValue from here.
                        if (newDate != DateTime.MinValue && isDateTimeMask)
                        {
                            newDate = GetTime(parts[1], newDate);
                        }
                    }
                }
            }
            else if (input.StartsWith("@"))
            {
                if (isDateTimeMask)
                {
                    newDate = GetTime(input.Substring(1), DateTime.Today);
                }
            }
            else
            {
                if (input.Contains("."))
                {
                    input = input.Replace('.', '/');
                }

                if (input.Contains("-"))
                {
                    input = input.Replace('-', '/');
                }
                
                // Eight characters with no separator are read as two-digit month, two-digit day
                // and four-digit year in the invariant culture.
                if (input.Length == 8 && !input.Contains("/"))
                {
                    if (!DateTime.TryParseExact(input, "MMddyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out newDate))
                    {
                        newDate = DateTime.MinValue;
                    }
                }
                else
                {
                    // Other text is parsed with the current culture, so after the separator change
                    // "a.b.c" and "a-b-c" are read exactly as "a/b/c" would be.
                    if (!DateTime.TryParse(input, out newDate))
                    {
                        newDate = DateTime.MinValue;
                    }
                }
            }

            return newDate != DateTime.MinValue;
        }

        /// <summary>
        /// Expects "T" or "T" followed by a sign and digits: Substring(2) skips the T and the sign,
        /// and input[1] picks the direction.
        /// </summary>
        private DateTime GetDateNoTime(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentNullException();
            }

            if (input.Equals("T"))
            {
                return DateTime.Today;
            }

            var numberOfDaysString = input.Substring(2);
            var numberOfDays = 0;

            if (int.TryParse(numberOfDaysString, out numberOfDays))
            {
                // Offsets are capped, so "T-10000" gives today minus 9999 days; a missing number
                // or any sign other than '+' or '-' returns MinValue.
                if (numberOfDays > 9999)
                {
                    numberOfDays = 9999;
                }

                switch (input[1])
                {
                    case '+': return DateTime.Today.AddDays(numberOfDays);
                    case '-': return DateTime.Today.AddDays(-1 * numberOfDays);
                    default: break;
                }
            }

            return DateTime.MinValue;
        }
        
        /// <summary>
        /// Colons and dots are stripped, so "9:30", "9.30" and "930" are read the same way.
        /// </summary>
        private DateTime GetTime(string input, DateTime date)
        {
            if (date == DateTime.MinValue)
            {
                throw new ArgumentException();
            }

            if (input.Contains(":"))
            {
                input = input.Replace(":", "");
            }

            if (input.Contains("."))
            {
                input = input.Replace(".", "");
            }

            var time = 0;

            if (int.TryParse(input, out time))
            {
                // A number below 24 is a whole hour: "14" gives 14:00 on the given date, with any
                // time already on it dropped.
                if (time < 24)
                {
                    date = new DateTime(date.Year, date.Month, date.Day).AddHours(time);
                }
                else
                {
                    string hourString = "0";
                    string minuteString = "0";

                    // Three digits are H plus MM ("930" gives 9:30) and four are HH plus MM
                    // ("1430" gives 14:30). Minutes are not range-checked, so "975" becomes 9
                    // hours plus 75 minutes, which is 10:15.
                    if (input.Length == 3)
                    {
                        hourString = input[0].ToString(CultureInfo.InvariantCulture);
                        minuteString = input.Substring(1);
                    }
                    else if (input.Length == 4)
                    {
                        hourString = input.Substring(0, 2);
                        minuteString = input.Substring(2);
                    }
                    else
                    {
                        // Any other length sets MinValue; both strings are still "0", so the
                        // rebuild below keeps MinValue and the caller reports failure.
                        date = DateTime.MinValue;
                    }

                    int minutes = 0;
                    int hours = 0;
                    
                    if (int.TryParse(hourString, out hours) && int.TryParse(minuteString, out minutes))
                    {
                        date = new DateTime(date.Year, date.Month, date.Day).AddHours(hours).AddMinutes(minutes);
                    }
                }
            }

            // Non-numeric time text leaves the date unchanged, which is midnight of that day.
            return date;
        }

        /// <summary>
        /// Unsubscribes before calling the base class.
        /// </summary>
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
