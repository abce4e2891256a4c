/*
 * Formats a DateTime as the years since 1700, then two-digit month and day, a dot, then hour and
 * minute with trailing zeros trimmed: 14:30 gives "143", and midnight leaves nothing after the
 * dot.
 */
using System;
using Brinotec.Common.Models;

public static class InternalStringExtension
{
    public static string ConvertToInternalDateTimeString(this DateTime dateTime)
    {
        string month = dateTime.Month.ToString(),
            day = dateTime.Day.ToString(),
            left = (dateTime.Year - 1700) + (month.Length == 2 ? month : "0" + month) + (day.Length == 2 ? day : "0" + day),
            hour = dateTime.Hour.ToString().PadLeft(2, '0'),
            minute = dateTime.Minute.ToString().PadLeft(2, '0'),
            right = (hour + minute).TrimEnd(new char[] { '0' });

        return left + "." + right;
    }

}
