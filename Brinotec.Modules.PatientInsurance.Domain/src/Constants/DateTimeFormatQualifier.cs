/*
 * String codes that mark a date format as a single date or a date range.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Constants
{
    public class DateTimeFormatQualifier
    {
        public const string Date = "D8";
        public const string DateRange = "RD8";
    }
}
