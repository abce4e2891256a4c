/*
 * Formats a date as year minus 1700 followed by two-digit month and day, so 5 March 2024 gives
 * 3240305.
 */
using System;
using System.Linq;

public static class InternalDateStringExtension
{
    public static string ConvertToInternalDateString(this DateTime dateTime)
    {
        string month = dateTime.Month.ToString();
        string day = dateTime.Day.ToString();
        return String.Concat(dateTime.Year - 1700, month.Length == 2 ? month : "0" + month, day.Length == 2 ? day : "0" + day);
    }
}
