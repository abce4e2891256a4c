/*
 * Six record disposition codes held as string constants "1" through "6", so callers compare them
 * as text, not numbers.
 */
namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class RecordDispositionTypes
    {
        public const string RegisteredInError = "1";
        public const string SentToArchives = "2";
        public const string InactiveRecord = "3";
        public const string NewChart = "4";
        public const string Reactivated = "5";
        public const string NoActiveChart = "6";
    }
}
