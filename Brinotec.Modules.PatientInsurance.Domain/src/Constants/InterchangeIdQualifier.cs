/*
 * Interchange ID qualifier marking sender and receiver IDs as mutually defined.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Constants
{
    public class InterchangeIdQualifier
    {
        public const string MutuallyDefined = "ZZ";
    }
}
