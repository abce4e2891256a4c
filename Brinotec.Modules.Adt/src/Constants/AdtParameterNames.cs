/*
 * Parameter keys, each value spelled the same as its constant's name; code that matches these keys
 * compares the string, not the identifier.
 */
namespace Brinotec.Modules.Adt.Constants
{
    public class AdtParameterNames
    {
        public const string WardId = "WardId";
        public const string Close = "Close";
        public const string InpatientAdmissionId = "InpatientAdmissionId";
        public const string WardsDivisionId = "WardsDivisionId";
        public const string IncompleteChartId = "IncompleteChartId";
        public const string ReturnUri = "ReturnUri";
    }
}
