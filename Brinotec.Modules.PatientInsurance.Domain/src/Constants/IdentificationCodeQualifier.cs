/*
 * Qualifiers telling which kind of identifier follows: payer ID, National Provider Identifier or
 * member ID.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Constants
{
    public class IdentificationCodeQualifier
    {
        public const string PayerIdentification = "PI";
        public const string NationalProviderIdentifier = "XX";
        public const string MemberIdentification = "MI";
    }
}
